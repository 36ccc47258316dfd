/*
 * A conversion to a nullable type from the null literal or from a reference-typed value: the
 * result is the nullable value built from it, without a value for null.
 */
using Descriptors2;
using Trees2;

namespace Conversions
{
    public class NullableConversion : Expression2
    {
        private readonly Expression2 child;

        public NullableConversion(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
        }
    }
}
