/*
 * A constant of a signed 32-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;

namespace Int32Literals
{
	public class Int32Constant : Constants.IntegerConstant
	{
		public readonly int Value;

		public Int32Constant(TypeInfo type, int value, SourceLocation location) : base(type, value, location)
		{
			Value = value;
		}

		public Int32Constant(Pipeline.Stages.PipelineStage stage, int value, SourceLocation location) : this(stage.Int, value, location)
		{
		}

		public override object GetValue() { return Value; }

		/// <summary>
		/// An int constant also converts implicitly to a smaller integral type, or to an unsigned
		/// one, when its value fits (const byte b = 7; an enum member's value of a byte enum).
		/// </summary>
		public override Dynamic.Conversion.ValueNode FindConversion(TypeInfo type)
		{
			if (!type.IsEnum())
			{
				object value = null;
				switch (type.TypeCode())
				{
				case FieldDescriptor.FieldTypeCode.SByte:
					if (Value >= sbyte.MinValue && Value <= sbyte.MaxValue) value = (sbyte)Value;
					break;
				case FieldDescriptor.FieldTypeCode.Byte:
					if (Value >= byte.MinValue && Value <= byte.MaxValue) value = (byte)Value;
					break;
				case FieldDescriptor.FieldTypeCode.Int16:
					if (Value >= short.MinValue && Value <= short.MaxValue) value = (short)Value;
					break;
				case FieldDescriptor.FieldTypeCode.UInt16:
					if (Value >= ushort.MinValue && Value <= ushort.MaxValue) value = (ushort)Value;
					break;
				case FieldDescriptor.FieldTypeCode.UInt32:
					if (Value >= 0) value = (uint)Value;
					break;
				case FieldDescriptor.FieldTypeCode.UInt64:
					if (Value >= 0) value = (ulong)Value;
					break;
				}
				if (value != null)
				{
					return CreateTypedNode(type, value, Location);
				}
			}
			return base.FindConversion(type);
		}

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteInt32(Value);
		}
	}
}
