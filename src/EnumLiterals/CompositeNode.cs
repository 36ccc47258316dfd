/*
 * A constant of an enum type: the underlying constant (Child) carried with the enum type, so the
 * value is that of the child while the expression's type is the enum. Enum member values and
 * constants converted to an enum are kept in this form.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;

namespace EnumLiterals
{
    public class CompositeNode : ValueNode
    {
        public readonly ValueNode Child;

        public CompositeNode(ValueNode child, TypeInfo type) : base(child.GetLocation())
        {
            Child = child;
            Type = type;
        }

        /// <summary>
        /// The next enum value: the underlying constant plus one, in the underlying type. An
        /// increment past that type's range throws OverflowException.
        /// </summary>
        public CompositeNode Increment()
        {
            object value = Child.GetValue();
            object next;
            checked
            {
                if (value is int) next = (int)value + 1;
                else if (value is uint) next = (uint)value + 1;
                else if (value is long) next = (long)value + 1;
                else if (value is ulong) next = (ulong)value + 1;
                else if (value is short) next = (short)((short)value + 1);
                else if (value is ushort) next = (ushort)((ushort)value + 1);
                else if (value is byte) next = (byte)((byte)value + 1);
                else if (value is sbyte) next = (sbyte)((sbyte)value + 1);
                else throw new System.OverflowException();
            }
            return new CompositeNode(CreateTypedNode(Child.Type, next, Child.GetLocation()), Type);
        }

        public override object GetValue()
        {
            return Child.GetValue();
        }

        /// <summary>
        /// Loads the underlying constant; a nullable type then wraps it (new T?(value)).
        /// </summary>
        public override void EmitLoadConstant(ILWriter il)
        {
            Child.Emit(il);
            if (Type.IsNullableType())
            {
                il.RoPW0xsPgn(OpCodes.Newobj, ReflectionHelpers.BindingHelpers.CastToExpression(Type));
            }
        }

        public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
        {
            Child.EmitPush(context, writer, sourceType, targetType);
        }

        public override long GetLongKey()
        {
            return Child.GetLongKey();
        }

        public override string FormatValue()
        {
            return Child.FormatValue();
        }

        /// <summary>
        /// Converting to the enum type itself keeps this node; any other target converts the
        /// underlying constant.
        /// </summary>
        public override ValueNode ConvertTo(bool p0, TypeInfo p1)
        {
            if (ReferenceEquals(p1, Type))
            {
                return this;
            }
            return Child.ConvertTo(p0, p1);
        }

        public override bool IsExactType()
        {
            return Child.IsExactType();
        }

        public override bool IsNullable()
        {
            return false;
        }
    }
}
