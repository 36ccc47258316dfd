/*
 * The node kind for an argument expression as the parser builds it: the expression and the place
 * it was written. The visitor (App.Visitors.NodeVisitor) has a handler for it; its binding is not
 * written yet (no file of the first commit holds it).
 */
namespace ArgumentNodes
{
    public class ArgumentNode : global::Trees2.Expression2
    {
        private readonly Trees2.Expression2 operand;

        public ArgumentNode(Trees2.Expression2 operand, Context.SourceLocation location)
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
