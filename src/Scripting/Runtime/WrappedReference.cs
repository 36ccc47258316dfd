/*
 * The parser's statement built from an optional expression and the place it was written.
 * Its checking and emission are not written yet (no file of the first commit holds them): they stop
 * with NotSupportedException where they are met, as the other statement kinds without them do.
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace Scripting.Runtime
{
    internal class WrappedReference : CodeNode
    {
        private Trees2.Expression2 operand;

        public WrappedReference(Trees2.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            Target = location;
        }

        public Trees2.Expression2 GetOperand()
        {
            return operand;
        }

        protected override bool TryMatch(CanHandleContext matchContext)
        {
            throw new System.NotSupportedException(GetType().FullName);
        }

        protected override void EmitBody(ILWriter writer)
        {
            throw new System.NotSupportedException(GetType().FullName);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            if (operand != null)
            {
                ((WrappedReference)target).operand = operand.Clone(cloneContext);
            }
        }
    }
}
