/*
 * A boxing conversion of a constant value: the constant keeps its value and is boxed to the target
 * type, so it can still be folded where a constant object is allowed.
 */
using Descriptors2;
using Dynamic.Conversion;
using Trees2;

namespace BindingSupport
{
    public class ValueConvertExpression : Expression2
    {
        private readonly ValueNode child;

        public ValueConvertExpression(ValueNode child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
        }
    }
}
