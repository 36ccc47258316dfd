/*
 * The parser's node for a construct that wraps one expression: the expression and the place the construct was written.
 * Its binding is not written yet: no file of the first commit holds it, so resolving it ends in
 * Expression2's default steps.
 */
namespace Scripting.Runtime
{
    internal class SimpleExpressionNode : Trees2.Expression2
    {
        private readonly Trees2.Expression2 operand;

        public SimpleExpressionNode(Trees2.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            this.location = location;
        }

        public Trees2.Expression2 GetOperand()
        {
            return operand;
        }
    }
}
