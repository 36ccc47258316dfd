/*
 * A conversion between two nullable types: when the source has a value it is unwrapped, converted
 * with the underlying conversion and wrapped again; a source without a value gives a target without
 * a value.
 */
using Descriptors2;
using Trees2;

namespace Lifting
{
    public class LiftedConversion : Expression2
    {
        private readonly Expression2 conversion;
        private readonly Expression2 unwrapped;

        public LiftedConversion(Expression2 conversion, Expression2 unwrapped, TypeInfo type)
        {
            this.conversion = conversion;
            this.unwrapped = unwrapped;
            Type = type;
            location = conversion.GetLocation();
        }
    }
}
