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
        Reference,

        // The parser's names for the language levels it checks constructs against; its (int)
        // comparisons read them as version numbers (2, 5, 6, 7, 72).
        Restricted = 1,
        Basic = 1,
        Standard = 2,
        Level3 = 3,
        Extended = 6,
        Calls = 7,
        Arrays = 7,
        Level7 = 7,
        CSharp7 = 7,
        CSharp7_2 = 72,
        Unrestricted = 73,
        Experimental = 100
    }
}
