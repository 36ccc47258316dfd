/*
 * Describes one field by its type code, an optional prefix and a name, and answers size and
 * numeric-range queries through static helpers that accept any TypeInfo passed as object. MapName
 * compares the suffix against a fixed list of keys read from the string table, returning the
 * paired stored replacement on a match and otherwise the bare or prefixed name. Configure and
 * CopyFrom fill the inherited source, type and modifier state: the first adds filtered flags, the
 * second overwrites everything.
 */
using System;
using TypeDefinitions;

public sealed partial class FieldDescriptor : ModelTypes.TypeInfo
{
    private readonly FieldTypeCode typeCode;
    private readonly string prefix;
    private readonly string name;

    public override int Flags()
    {
        return 0;
    }

    public override FieldTypeCode TypeCode()
    {
        return typeCode;
    }

    public string FullName()
    {
        // The separator between prefix and name comes from the string table, so an empty prefix
        // still leaves the separator in front of the name.
        return prefix + Messages.StringTable.Get(25006) + name;
    }

    public override string Suffix()
    {
        return name;
    }

    public string Prefix()
    {
        return prefix;
    }

    /// <summary>
    /// Inclusive test on enum order, so any code declared between Boolean and Double counts; a
    /// value that is not a TypeInfo makes the cast throw.
    /// </summary>
    public static bool IsPrimitiveType(object value)
    {
        FieldTypeCode code = ((ModelTypes.TypeInfo)value).TypeCode();
        return code >= FieldTypeCode.Boolean && code <= FieldTypeCode.Double;
    }

    /// <summary>
    /// Same test with the upper bound widened to Decimal.
    /// </summary>
    public static bool IsSimpleType(object value)
    {
        FieldTypeCode code = ((ModelTypes.TypeInfo)value).TypeCode();
        return code >= FieldTypeCode.Boolean && code <= FieldTypeCode.Decimal;
    }

    public override string MapName()
    {
        string key = Suffix();

        // Checks run top to bottom and the first match wins; each key and replacement is looked up
        // again on every call.
        if (key == Messages.StringTable.Get(197734))
            return Messages.StringTable.Get(41502);
        if (key == Messages.StringTable.Get(197896))
            return Messages.StringTable.Get(41654);
        if (key == Messages.StringTable.Get(197676))
            return Messages.StringTable.Get(41540);
        if (key == Messages.StringTable.Get(197748))
            return Messages.StringTable.Get(41516);
        if (key == Messages.StringTable.Get(197762))
            return Messages.StringTable.Get(41552);
        if (key == Messages.StringTable.Get(197706))
            return Messages.StringTable.Get(41580);
        if (key == Messages.StringTable.Get(197908))
            return Messages.StringTable.Get(41666);
        if (key == Messages.StringTable.Get(197940))
            return Messages.StringTable.Get(41608);
        if (key == Messages.StringTable.Get(197662))
            return Messages.StringTable.Get(41530);
        if (key == Messages.StringTable.Get(197956))
            return Messages.StringTable.Get(41624);
        if (key == Messages.StringTable.Get(198090))
            return Messages.StringTable.Get(41698);
        if (key == Messages.StringTable.Get(197722))
            return Messages.StringTable.Get(41490);
        if (key == Messages.StringTable.Get(197690))
            return Messages.StringTable.Get(41568);
        if (key == Messages.StringTable.Get(31526))
            return Messages.StringTable.Get(41682);
        if (key == Messages.StringTable.Get(197974))
            return Messages.StringTable.Get(41642);
        if (key == Messages.StringTable.Get(197924))
            return Messages.StringTable.Get(41594);

        // Returning the bare name here avoids the leading separator FullName would produce for an
        // empty prefix.
        if (prefix.Length == 0)
            return name;
        return FullName();
    }

    /// <summary>
    /// Codes not listed give 0; for example Char gives 2 and Decimal gives 16.
    /// </summary>
    public static int GetByteSize(object value)
    {
        switch (((ModelTypes.TypeInfo)value).TypeCode())
        {
            case FieldTypeCode.Int32:
            case FieldTypeCode.UInt32:
            case FieldTypeCode.Single:
                return 4;
            case FieldTypeCode.Int64:
            case FieldTypeCode.UInt64:
            case FieldTypeCode.Double:
                return 8;
            case FieldTypeCode.Boolean:
            case FieldTypeCode.SByte:
            case FieldTypeCode.Byte:
                return 1;
            case FieldTypeCode.Int16:
            case FieldTypeCode.UInt16:
            case FieldTypeCode.Char:
                return 2;
            case FieldTypeCode.Decimal:
                return 16;
            default:
                return 0;
        }
    }

    public void Configure(FieldSource fieldSource, Type fieldType, ModifierFlags.ModifierFlags flags)
    {
        source = fieldSource;
        type = fieldType;
        // The -16 mask clears the four lowest bits of the incoming flags, and the OR keeps bits
        // already set, so this call never removes a modifier.
        modifiers |= flags & (ModifierFlags.ModifierFlags)(-16);
    }

    public void CopyFrom(ModelTypes.TypeInfo other)
    {
        source = other.GetSource();
        type = other.GetClrType();
        SetTag(other.GetTag());
        SetOptions(other.GetOptions());
        // Unlike Configure, this replaces the modifiers outright rather than merging them.
        modifiers = other.GetModifiers();
    }
}
