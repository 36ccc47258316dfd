/*
 * A variable that has a name of its own, a local or a parameter, as named in messages about it.
 */

namespace Symbols
{
    public interface NamedSymbol
    {
        string Name();
    }
}
