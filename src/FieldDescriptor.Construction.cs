/*
 * The descriptor of a built-in type, made with its kind, namespace (prefix), name and type code
 * before the core library is imported; the import gives it its definition (Configure).
 */
public sealed partial class FieldDescriptor
{
    public FieldDescriptor(MemberKinds.TypeKind kind, string prefix, string name, FieldTypeCode typeCode)
    {
        Kind = kind;
        this.prefix = prefix;
        this.name = name;
        this.typeCode = typeCode;
        SetName(name);
    }
}
