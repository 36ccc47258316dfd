/*
 * How a name lookup in a scope is done: which kinds of entity it accepts (members, types, locals or
 * any), whether accessibility is ignored, and whether it only probes without reporting.
 */
namespace Lookup
{
    [System.Flags]
    public enum BindingKind
    {
        None = 0,
        Default = None,
        Member = 1,
        Type = 2,
        Local = 4,
        Any = Member | Type | Local,
        IgnoreAccessibility = 8,
        Probing = 16,
        Direct = 32
    }
}
