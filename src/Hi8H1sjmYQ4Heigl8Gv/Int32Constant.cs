/*
 * A constant of a signed 32-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush), and converts implicitly to a smaller or unsigned integer type where its value
 * fits (as CanConvertTo allows); the rest is IntegerConstant's.
 */
using Context;
using Descriptors2;

namespace Hi8H1sjmYQ4Heigl8Gv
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

		public override Dynamic.Conversion.ValueNode FindConversion(TypeInfo type)
		{
			switch (type.TypeCode())
			{
				case FieldDescriptor.FieldTypeCode.Byte:
					if (Value >= 0 && Value <= 255) return ConvertTo(false, type);
					break;
				case FieldDescriptor.FieldTypeCode.SByte:
					if (Value >= -128 && Value <= 127) return ConvertTo(false, type);
					break;
				case FieldDescriptor.FieldTypeCode.Int16:
					if (Value >= -32768 && Value <= 32767) return ConvertTo(false, type);
					break;
				case FieldDescriptor.FieldTypeCode.UInt16:
					if (Value >= 0 && Value <= 65535) return ConvertTo(false, type);
					break;
				case FieldDescriptor.FieldTypeCode.UInt32:
				case FieldDescriptor.FieldTypeCode.UInt64:
					if (Value >= 0) return ConvertTo(false, type);
					break;
			}
			return base.FindConversion(type);
		}

		public override void EmitPush(Reflection2.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteInt32(Value);
		}
	}
}
