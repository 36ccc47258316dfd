/*
 * The node kind for a unary expression the parser builds around one operand: the operand and the
 * place it was written. The visitor (App.Visitors.NodeVisitor) has a handler for it; its binding
 * is not written yet (no file of the first commit holds it).
 */
namespace UnaryExpressions
{
    public class UnaryExpression : global::Trees2.Expression2
    {
        private readonly Trees2.Expression2 operand;

        public UnaryExpression(Trees2.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            this.location = location;
        }

        /// <summary>
        /// The expression the node applies to; null where the parser recovered from a missing one.
        /// </summary>
        public Trees2.Expression2 GetOperand()
        {
            return operand;
        }
    }
}
