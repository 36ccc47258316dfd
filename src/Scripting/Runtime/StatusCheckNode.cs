/*
 * The parser's statement for a value handed out by an iterator (yield return): the value and the place it was written.
 * It is checked and written inside the MoveNext of the iterator class (OwnerType writes the
 * lowering: the state, the resume points and MoveNext's answer).
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace Scripting.Runtime
{
    internal class StatusCheckNode : CodeNode
    {
        private Trees2.Expression2 operand;

        public StatusCheckNode(Trees2.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            Target = location;
        }

        public Trees2.Expression2 GetOperand()
        {
            return operand;
        }

        /// <summary>
        /// The value, resolved in the iterator's MoveNext and converted to the type it yields.
        /// </summary>
        public override bool CanApply(Visitation.EmitContext emitContext)
        {
            operand = operand.Resolve(emitContext);
            if (operand == null)
            {
                return false;
            }
            HrPCc1TyuJdlOR1vNAA.DescriptorBase method = emitContext.Inner as HrPCc1TyuJdlOR1vNAA.DescriptorBase;
            llLMSPyMXAnEFE43BUp.IteratorEmitScope iterator = method == null ? null : method.ContainingType as llLMSPyMXAnEFE43BUp.IteratorEmitScope;
            if (iterator != null && !ReferenceEquals(operand.Type, iterator.owner.ElementType))
            {
                operand = BindingSupport.ExpressionBuilder.Convert(emitContext, operand, iterator.owner.ElementType, Target);
            }
            return operand != null;
        }

        /// <summary>
        /// Control goes on after it (when MoveNext is called again).
        /// </summary>
        protected override bool TryMatch(CanHandleContext matchContext)
        {
            return false;
        }

        protected override void EmitBody(ILWriter writer)
        {
            ((MNeJ8Ly4T2iNhY6X1O5.OwnerType)writer.sxKFAu1xoA).EmitYieldReturn(writer, operand);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            if (operand != null)
            {
                ((StatusCheckNode)target).operand = operand.Clone(cloneContext);
            }
        }
    }
}
