/*
 * A value passed or bound by reference (ref expr): it stands for the variable itself, not a copy of
 * its value, so it converts to nothing else.
 */
using Context;
using ExpressionModel;

namespace RefExpressions
{
    public class ByRefType : Expression2
    {
        private readonly Expression2 operand;

        public ByRefType(Expression2 operand, SourceLocation location)
        {
            this.operand = operand;
            this.location = location;
        }
    }
}
