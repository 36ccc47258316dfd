/*
 * The parser's statement for a value handed out by an iterator (yield return): the value and the place it was written.
 * It is checked and written inside the MoveNext of the iterator class (OwnerType writes the
 * lowering: the state, the resume points and MoveNext's answer).
 */
using CodeModel;
using ILWriting;
using TreeCloning;
using FlowAnalysis;

namespace Scripting.Runtime
{
    internal class StatusCheckNode : CodeNode
    {
        private ExpressionModel.Expression2 operand;

        public StatusCheckNode(ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            Target = location;
        }

        public ExpressionModel.Expression2 GetOperand()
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
            MethodDeclarations.DescriptorBase method = emitContext.Inner as MethodDeclarations.DescriptorBase;
            StoreyClasses.IteratorEmitScope iterator = method == null ? null : method.ContainingType as StoreyClasses.IteratorEmitScope;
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
            ((IteratorMethods.OwnerType)writer.IteratorScope).EmitYieldReturn(writer, operand);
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
