/*
 * The parser's statement built from an expression and a statement body (null where the parser recovered from a missing body), with the place it was written.
 * Its checking and emission are not written yet (no file of the first commit holds them): they stop
 * with NotSupportedException where they are met, as the other statement kinds without them do.
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace Scripting.Runtime
{
    internal class TypedCastNode : CodeNode
    {
        private Trees2.Expression2 operand;
        private CodeNode body;

        public TypedCastNode(Trees2.Expression2 operand, CodeNode body, Context.SourceLocation location)
        {
            this.operand = operand;
            this.body = body;
            Target = location;
        }

        public Trees2.Expression2 GetOperand()
        {
            return operand;
        }

        public CodeNode GetBody()
        {
            return body;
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
                ((TypedCastNode)target).operand = operand.Clone(cloneContext);
            }
            if (body != null)
            {
                ((TypedCastNode)target).body = body.Clone(cloneContext);
            }
        }
    }
}
