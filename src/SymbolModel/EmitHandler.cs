/*
 * Writes the value of a storage location: the usual path, a fallback path (used when the address is
 * wanted or the usual slot is not there), and a failure for locations that cannot be written.
 */
using ILWriting;

namespace SymbolModel
{
    public interface EmitHandler
    {
        void ExecuteDefault(ILWriter writer);

        void Fail(ILWriter writer);

        void ExecuteFallback(ILWriter writer);
    }
}
