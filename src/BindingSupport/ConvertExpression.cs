/*
 * A boxing conversion: a value-type value is emitted and boxed, giving an object of the target
 * reference type.
 */
using Descriptors2;
using Trees2;

namespace BindingSupport
{
    public class ConvertExpression : Expression2
    {
        private readonly Expression2 child;

        public ConvertExpression(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
        }
    }
}
