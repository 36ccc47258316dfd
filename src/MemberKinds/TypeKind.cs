/*
 * What a member of the model is: a kind of type (class, struct, interface...) or a kind of member
 * (method, field, property...). ByRefLike is a bit pattern that ref-like kinds carry.
 */
namespace MemberKinds
{
    [System.Flags]
    public enum TypeKind
    {
        Namespace = 1 << 0,
        Class = 1 << 1,
        Struct = 1 << 2,
        Interface = 1 << 3,
        Enum = 1 << 4,
        Delegate = 1 << 5,
        TypeParameter = 1 << 6,
        ArrayType = 1 << 7,
        ByRef = 1 << 8,
        Void = 1 << 9,
        InternalCompilerType = 1 << 10,
        MissingType = 1 << 11,
        Method = 1 << 12,
        Field = 1 << 13,
        Property = 1 << 14,
        Operator = 1 << 15,
        Destructor = 1 << 16,
        ByRefLike = 1 << 17,
    }
}
