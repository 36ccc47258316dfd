/*
 * The return statement: an optional operand and the location it stands at. CanApply resolves the
 * operand against the method's context and converts it to the method's return type
 * (TryEmitCatch); EmitBody writes the operand and leaves the method (EmitTryBody): a ret, or,
 * inside a protected region where IL forbids ret, a leave to the body's shared return label.
 */
using ILWriting;

namespace ReturnStatements
{
    public class EmitterBlockBase : CodeModel.CodeNode
    {
        private ExpressionModel.Expression2 operand;

        /// <summary>
        /// True while the statement sits inside a try, catch or finally block.
        /// </summary>
        public bool InProtectedRegion;

        public EmitterBlockBase(ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            Target = location;
        }

        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        public void SetOperand(ExpressionModel.Expression2 value)
        {
            operand = value;
        }

        public Context.SourceLocation OperandLocation
        {
            get { return operand != null ? operand.GetLocation() : Target; }
        }

        /// <summary>
        /// The statement as an expression tree. Only the return that stands for a lambda's
        /// expression body (TryBlockEmitter) gives its operand's tree; a return statement written
        /// in a block cannot be converted (834).
        /// </summary>
        public virtual ExpressionModel.Expression2 EmitInvoke(Data.Options.OptionSet options)
        {
            return base.ReportError(options);
        }

        public override ExpressionModel.Expression2 ReportError(Data.Options.OptionSet options)
        {
            return EmitInvoke(options);
        }

        public override bool CanApply(Visitation.EmitContext emitContext)
        {
            return TryEmitCatch(emitContext);
        }

        /// <summary>
        /// Resolves the operand and converts it to the method's return type; false when either
        /// fails (the failure has been reported).
        /// </summary>
        protected virtual bool TryEmitCatch(Visitation.EmitContext context)
        {
            // Inside a try or catch block (the flag that makes a jump leave) the return leaves.
            InProtectedRegion = context.HasFlag(Data.Options.OptionSet.OptionFlags.Init);
            // A return leaves every block up to the body, which may not be a finally block (157).
            if (context.Reference != null && context.Reference.Context != null)
            {
                ProcessList(context, context.Reference.Context);
            }
            if (operand == null)
            {
                return true;
            }
            operand = operand.Resolve(context);
            // An operand without a type stands for a failure already reported (a name not found).
            if (operand == null || operand.Type == null)
            {
                return false;
            }
            ModelTypes.TypeInfo returnType = context.GetReturnType();
            if (returnType != null && !ReferenceEquals(operand.Type, returnType))
            {
                operand = BindingSupport.ExpressionBuilder.Convert(context, operand, returnType, OperandLocation);
            }
            return operand != null;
        }

        protected override void EmitBody(ILWriter writer)
        {
            EmitTryBody(writer);
        }

        protected virtual void EmitTryBody(ILWriter writer)
        {
            if (operand != null)
            {
                operand.Emit(writer);
                if (InProtectedRegion)
                {
                    writer.Emit(System.Reflection.Emit.OpCodes.Stloc, writer.GetReturnValue(operand.Type));
                }
            }
            if (InProtectedRegion)
            {
                writer.EmitBranch(System.Reflection.Emit.OpCodes.Leave, writer.GetReturnLabel());
            }
            else
            {
                writer.Emit(System.Reflection.Emit.OpCodes.Ret);
            }
        }

        protected override void CopyTo(TreeCloning.CloneContext cloneContext, CodeModel.CodeNode target)
        {
            EmitterBlockBase copy = (EmitterBlockBase)target;
            if (operand != null)
            {
                copy.operand = operand.Clone(cloneContext);
            }
        }

        /// <summary>
        /// A return ends the flow of its block; there is nothing further to match.
        /// </summary>
        protected override bool TryMatch(FlowAnalysis.CanHandleContext matchContext)
        {
            return true;
        }

        // Control never goes on after a return.
        public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode state)
        {
            base.Transform(state);
            return Reachability.ExpressionNode.CreateUnreachable();
        }
    }
}
