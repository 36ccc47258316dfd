/*
 * The lock statement as the parser builds it: the locked expression, the statement body (null
 * where the parser recovered from a missing body) and the place it was written. The expression
 * must be of a reference type; emitting stores it in a local, enters its monitor, and runs the
 * body in a protected region whose finally part exits the monitor.
 */
using CodeModel;
using ILWriting;
using TreeCloning;
using FlowAnalysis;

namespace Scripting.Runtime
{
    internal class TypedCastNode : CodeNode
    {
        private ExpressionModel.Expression2 operand;
        private CodeNode body;

        public TypedCastNode(ExpressionModel.Expression2 operand, CodeNode body, Context.SourceLocation location)
        {
            this.operand = operand;
            this.body = body;
            Target = location;
        }

        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        public CodeNode GetBody()
        {
            return body;
        }

        public override bool CanApply(Visitation.EmitContext context)
        {
            // The error forms were reported by the parser.
            if (operand == null || body == null)
            {
                return false;
            }
            operand = operand.Resolve(context);
            if (operand == null)
            {
                return false;
            }
            if (!ModelTypes.TypeInfo.IsReferenceType(operand.Type))
            {
                context.GetSiblingCursor().Error(185, Target, "{0}", operand.Type.GetName());
                return false;
            }
            // Jumps and returns in the body leave its protected region.
            using (context.Set(Data.Options.OptionSet.OptionFlags.Init))
            {
                return body.CanApply(context);
            }
        }

        protected override bool TryMatch(CanHandleContext matchContext)
        {
            operand.Analyze(matchContext);
            return body.Match(matchContext);
        }

        public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode state)
        {
            base.Transform(state);
            return body == null ? state : body.Transform(state);
        }

        protected override void EmitBody(ILWriter writer)
        {
            System.Reflection.Emit.LocalBuilder locked = writer.DeclareLocal(typeof(object));
            operand.Emit(writer);
            writer.EmitLocal(System.Reflection.Emit.OpCodes.Stloc, locked);
            writer.EmitLocal(System.Reflection.Emit.OpCodes.Ldloc, locked);
            writer.Emit(System.Reflection.Emit.OpCodes.Call, typeof(System.Threading.Monitor).GetMethod("Enter", new[] { typeof(object) }));
            writer.BeginExceptionBlock();
            body.Generate(writer);
            writer.BeginFinallyBlock();
            writer.EmitLocal(System.Reflection.Emit.OpCodes.Ldloc, locked);
            writer.Emit(System.Reflection.Emit.OpCodes.Call, typeof(System.Threading.Monitor).GetMethod("Exit", new[] { typeof(object) }));
            writer.EndExceptionBlock();
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            if (operand != null)
            {
                ((TypedCastNode)target).operand = operand.Clone(cloneContext);
            }
            if (body != null)
            {
                ((TypedCastNode)target).body = body.Clone(cloneContext);
            }
        }
    }
}
