/*
 * A value that can be emitted either as a value or through its address (a temporary, a generic
 * parameter reference, a wrapped expression): EmitWithTarget with EmitFlags.Address pushes the
 * address, otherwise the value.
 */
using ILWriting;
using VarianceAndAddressFlags;

namespace AddressableValues
{
    public interface BoxingSite
    {
        void EmitWithTarget(ILWriter writer, EmitFlags flags);
    }
}
