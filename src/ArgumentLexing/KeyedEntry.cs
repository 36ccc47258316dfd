/*
 * The filter of a catch clause (the expression after "when"), as the parser builds it and adds
 * to the clause (Instructions.Instruction.AddEntry), with the place it was written.
 */
using Context;

namespace ArgumentLexing
{
    internal class KeyedEntry
    {
        private readonly ExpressionModel.Expression2 expression;
        private readonly SourceLocation location;

        public KeyedEntry(ExpressionModel.Expression2 expression, SourceLocation location)
        {
            this.expression = expression;
            this.location = location;
        }

        public SourceLocation GetLocation()
        {
            return location;
        }

        public ExpressionModel.Expression2 GetExpression()
        {
            return expression;
        }
    }
}
