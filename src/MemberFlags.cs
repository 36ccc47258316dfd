/*
 * Bits on a type parameter node: display state (Hidden, Selected, Expanded) and the constraints
 * it carries (constructor, sealed, by-reference, variadic...).
 */
[System.Flags]
public enum MemberFlags
{
    None = 0,
    Hidden = 1 << 0,
    Selected = 1 << 1,
    Expanded = 1 << 2,
    HasConstructor = 1 << 3,
    HasDefaultConstructor = 1 << 4,
    Sealed = 1 << 5,
    ByReference = 1 << 6,
    Variadic = 1 << 7,
    Output = 1 << 8,
    Frozen = 1 << 9,
}
