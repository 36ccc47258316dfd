/*
 * The throw statement: the exception it throws, or none for a rethrow inside a catch block. The
 * value is resolved and converted to the exception type; emitting writes it and throw (rethrow
 * without one). Control never goes on after it.
 */
using System.Reflection.Emit;

namespace Throws
{
    public class ThrowNode : global::CodeModel.CodeNode
    {
        private ExpressionModel.Expression2 value;

        public ThrowNode(ExpressionModel.Expression2 value, Context.SourceLocation location)
        {
            this.value = value;
            Target = location;
        }

        public override bool CanApply(Visitation.EmitContext emitContext)
        {
            if (value == null)
            {
                return true;
            }
            value = value.Resolve(emitContext);
            // A value without a type stands for a failure already reported (a name not found).
            if (value == null || value.Type == null)
            {
                return false;
            }
            ModelTypes.TypeInfo exceptionType = emitContext.GetSelection().StageNodeAe;
            if (exceptionType != null && !ReferenceEquals(value.Type, exceptionType))
            {
                value = BindingSupport.ExpressionBuilder.Convert(emitContext, value, exceptionType, Target);
            }
            return value != null;
        }

        protected override void EmitBody(ILWriting.ILWriter writer)
        {
            if (value == null)
            {
                writer.Emit(OpCodes.Rethrow);
                return;
            }
            value.Emit(writer);
            writer.Emit(OpCodes.Throw);
        }

        protected override void CopyTo(TreeCloning.CloneContext cloneContext, global::CodeModel.CodeNode target)
        {
            if (value != null)
            {
                ((ThrowNode)target).value = value.Clone(cloneContext);
            }
        }

        protected override bool TryMatch(FlowAnalysis.CanHandleContext matchContext)
        {
            return true;
        }

        public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode state)
        {
            base.Transform(state);
            return Reachability.ExpressionNode.CreateUnreachable();
        }
    }
}
