/*
 * A compound assignment (x op= y) as the parser builds it: an assignment to the target of the
 * binary operation of the target and the value, so it resolves and emits as the assignment
 * (Statements.Statement) of that BinaryExpression. The visitor (App.Visitors.NodeVisitor) has a
 * handler for it.
 */
using ExpressionRewriting;
using Trees2;

namespace Arithmetic
{
    public class ArithmeticNode : global::Statements.Statement
    {
        private readonly BinaryExpression.BinaryOperator op;

        public ArithmeticNode(BinaryExpression.BinaryOperator op, Expression2 target, Expression2 value) : base(target, new BinaryExpression(op, target, value), target.GetLocation())
        {
            this.op = op;
        }

        public BinaryExpression.BinaryOperator GetOperator()
        {
            return op;
        }
    }
}
