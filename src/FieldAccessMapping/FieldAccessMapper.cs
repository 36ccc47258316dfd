/*
 * Maps a member's declared access modifiers to the access bits of FieldAttributes; the other
 * field bits (static, literal, init-only) are left to the caller.
 */
using System.Reflection;

namespace FieldAccessMapping
{
    public static class FieldAccessMapper
    {
        public static FieldAttributes GetFieldAccessAttributes(ModifierFlags.ModifierFlags modifiers)
        {
            switch (modifiers & ModifierFlags.ModifierFlags.AccessibilityMask)
            {
                case ModifierFlags.ModifierFlags.PUBLIC:
                    return FieldAttributes.Public;
                case ModifierFlags.ModifierFlags.PROTECTED:
                    return FieldAttributes.Family;
                case ModifierFlags.ModifierFlags.INTERNAL:
                    return FieldAttributes.Assembly;
                case ModifierFlags.ModifierFlags.PROTECTED | ModifierFlags.ModifierFlags.INTERNAL:
                    return FieldAttributes.FamORAssem;
                default:
                    return FieldAttributes.Private;
            }
        }
    }
}
