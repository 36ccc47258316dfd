/*
 * Constructor of the property access expression.
 */
using Context;
using ModelProperties;

namespace PropertyBinding
{
    internal sealed partial class PropertyAccessor
    {
        public PropertyAccessor(PropertyDefinition member, SourceLocation location) : base(member, location)
        {
        }
    }
}
