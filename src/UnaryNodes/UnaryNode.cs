/*
 * The node kind for a unary operator node as the parser builds it: the operator (+, -, !, ~ or
 * the address-of &), its operand and the place it was written. The visitor
 * (App.Visitors.NodeVisitor) has a handler for it; its binding is not written yet (no file of the
 * first commit holds it).
 */
namespace UnaryNodes
{
    public class UnaryNode : global::Trees2.Expression2
    {
        public enum UnaryOperator
        {
            UnaryPlus,
            UnaryNegation,
            LogicalNot,
            OnesComplement,
            AddressOf
        }

        private readonly UnaryOperator op;
        private readonly Trees2.Expression2 operand;

        public UnaryNode(UnaryOperator op, Trees2.Expression2 operand, Context.SourceLocation location)
        {
            this.op = op;
            this.operand = operand;
            this.location = location;
        }

        public UnaryOperator GetOperator()
        {
            return op;
        }

        public Trees2.Expression2 GetOperand()
        {
            return operand;
        }
    }
}
