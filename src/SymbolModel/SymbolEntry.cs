/*
 * The definite-assignment entry of a variable: the flow analysis keeps one per tracked variable and
 * records in the context whether it has been assigned.
 */

namespace SymbolModel
{
    public class SymbolEntry
    {
    }
}
