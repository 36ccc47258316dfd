/*
 * The parser's node for a construct that takes one operand in parentheses: the operand and the
 * place it was written. Its binding is not written yet (no file of the first commit holds it).
 */
namespace TypedNodes
{
    public class TypedNode : global::Trees2.Expression2
    {
        private readonly Trees2.Expression2 operand;

        public TypedNode(Trees2.Expression2 operand, Context.SourceLocation location)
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
