/*
 * The operator kinds of ElementDescriptor. Each value is the row of kindNames that holds the
 * kind's name and alias, so the values run 0 to 26; 6/8 and 7/9 are the unary and binary forms of
 * the same operator text, 24 and 25 the paired conversion kinds.
 */
namespace Metadata.Descriptors
{
    public partial class ElementDescriptor
    {
        public enum NodeKind : byte
        {
            Add = 8,
            Subtract = 9,
            Multiply = 10,
            Divide = 11,
            Remainder = 12,
            And = 13,
            Or = 14,
            Xor = 15,
            ShiftLeft = 16,
            ShiftRight = 17,
            Equal = 18,
            EqualityOperator = Equal,
            NotEqual = 19,
            GreaterThan = 20,
            LessThan = 21,
            GreaterThanOrEqual = 22,
            LessThanOrEqual = 23,
            Getter = 24,
            Setter = 25,
            Attribute = 26
        }
    }
}
