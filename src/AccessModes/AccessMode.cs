/*
 * The language rules a compilation follows: strict checking, the older legacy behaviour, or the
 * reference mode in which members are bound as references rather than values.
 */

namespace AccessModes
{
    public enum AccessMode
    {
        Default,
        Strict,
        Legacy,
        Reference
    }
}
