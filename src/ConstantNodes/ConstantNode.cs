/*
 * A constant expression as written in source: it holds the expression whose value is folded at
 * compile time. Binary operators reduce such an operand to its value when the other side is
 * typed.
 */
using Context;
using ExpressionModel;

namespace ConstantNodes
{
    public class ConstantNode : Expression2
    {
        private readonly Expression2 value;

        public ConstantNode(Expression2 value, SourceLocation location)
        {
            this.value = value;
            this.location = location;
        }

        public Expression2 GetValue()
        {
            return value;
        }
    }
}
