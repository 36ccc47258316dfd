/*
 * Modifier bits of a declared member or type (access, static, virtual...). The low four bits
 * are the access modifiers (AccessibilityMask).
 */
namespace ModifierFlags
{
    [System.Flags]
    public enum ModifierFlags
    {
        PROTECTED = 1 << 0,
        PUBLIC = 1 << 1,
        PRIVATE = 1 << 2,
        INTERNAL = 1 << 3,
        AccessibilityMask = PROTECTED | PUBLIC | PRIVATE | INTERNAL,
        NEW = 1 << 4,
        ABSTRACT = 1 << 5,
        SEALED = 1 << 6,
        STATIC = 1 << 7,
        READONLY = 1 << 8,
        VIRTUAL = 1 << 9,
        OVERRIDE = 1 << 10,
        EXTERN = 1 << 11,
        VOLATILE = 1 << 12,
        UNSAFE = 1 << 13,
        ASYNC = 1 << 14,
        REF = 1 << 15,
        AutoProperty = 1 << 16,
        COMPILER_GENERATED = 1 << 17,
        DEBUGGER_HIDDEN = 1 << 18,
        Virtual = VIRTUAL,
    }
}
