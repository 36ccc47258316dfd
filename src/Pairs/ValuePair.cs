/*
 * The parser's handler for an expression that stands where a statement is written: the expression
 * and the place the tokenizer had reached after it. Its binding is not written yet (no file of the
 * first commit holds it), so resolving it ends in Expression2's default steps.
 */
namespace Pairs
{
    internal class ValuePair : StatementExpressions.BaseHandler
    {
        private readonly ExpressionModel.Expression2 expression;

        public ValuePair(ExpressionModel.Expression2 expression, Context.SourceLocation position)
        {
            this.expression = expression;
            location = position;
        }

        public ExpressionModel.Expression2 GetExpression()
        {
            return expression;
        }
    }
}
