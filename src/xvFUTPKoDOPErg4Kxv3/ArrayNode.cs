/*
 * The parser's node for the argument of an invocation written as one expression: the expression and
 * the place it was written. Its binding is not written yet (no file of the first commit holds it).
 */
namespace xvFUTPKoDOPErg4Kxv3
{
    public class ArrayNode : global::Trees2.Expression2
    {
        private readonly Trees2.Expression2 operand;

        public ArrayNode(Trees2.Expression2 operand, Context.SourceLocation location)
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
