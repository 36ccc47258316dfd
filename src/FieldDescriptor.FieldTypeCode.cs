/*
 * The code that marks a built-in type: the primitive and native-sized integer types, string,
 * object, dynamic, the null type and the special base types the compiler treats apart. Types
 * without one have code 0. Some codes go by two or three names, which the callers use
 * interchangeably. Object is 16 and Dynamic 17, as the structural comparers test them by number.
 */
public sealed partial class FieldDescriptor
{
    public enum FieldTypeCode
    {
        Boolean = 1,
        Char = 2,
        SByte = 3,
        Sbyte = SByte,
        Byte = 4,
        Int16 = 5,
        Short = Int16,
        UInt16 = 6,
        UShort = UInt16,
        Ushort = UInt16,
        Int32 = 7,
        Int = Int32,
        UInt32 = 8,
        UInt = UInt32,
        Uint = UInt32,
        Int64 = 9,
        Long = Int64,
        UInt64 = 10,
        ULong = UInt64,
        Ulong = UInt64,
        Single = 11,
        Float = Single,
        Double = 12,
        Decimal = 13,
        String = 14,
        Type = 15,
        Object = 16,
        Dynamic = 17,
        Null = 18,
        Nullable = 19,
        Array = 20,
        ValueType = 21,
        Enum = 22,
        Delegate = 23,
        MulticastDelegate = 24,
        Void = 25,
        ByRef = 26,
        Disposable = 27,
        Boxed = 28,
        Any = 29,
        IntPtr = 30,
        UIntPtr = 31
    }
}
