/*
 * The parser's node for an expression qualified by a type expression: both, and the place the construct was written.
 * Its binding is not written yet: no file of the first commit holds it, so resolving it ends in
 * Expression2's default steps.
 */
namespace Scripting.Runtime
{
    internal class NamedNode : Trees2.Expression2
    {
        private readonly Trees2.Expression2 operand;
        private readonly Syntax.ExpressionNode type;

        public NamedNode(Trees2.Expression2 operand, Syntax.ExpressionNode type, Context.SourceLocation location)
        {
            this.operand = operand;
            this.type = type;
            this.location = location;
        }

        public Trees2.Expression2 GetOperand()
        {
            return operand;
        }

        public Syntax.ExpressionNode GetTypeExpression()
        {
            return type;
        }
    }
}
