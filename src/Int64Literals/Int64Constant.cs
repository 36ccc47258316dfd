/*
 * A constant of a signed 64-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush), and converts implicitly to ulong when it is not negative (as CanConvertTo
 * allows); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;
using ILWriting;

namespace Int64Literals
{
	public class Int64Constant : Constants.IntegerConstant
	{
		public readonly long Value;

		public Int64Constant(TypeInfo type, long value, SourceLocation location) : base(type, value, location)
		{
			Value = value;
		}

		public Int64Constant(Pipeline.Stages.PipelineStage stage, long value, SourceLocation location) : this(stage.Long, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override Dynamic.Conversion.ValueNode FindConversion(TypeInfo type)
		{
			if (type.TypeCode() == FieldDescriptor.FieldTypeCode.UInt64 && Value >= 0L)
			{
				return ConvertTo(false, type);
			}
			return base.FindConversion(type);
		}

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteInt64(Value);
		}

		public override void EmitLoadConstant(ILWriter il) { il.EmitLong(Value); }
	}
}
