/*
 * A constant of an unsigned 64-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;

namespace UInt64Literals
{
	public class UInt64Constant : Constants.IntegerConstant
	{
		public readonly ulong Value;

		public UInt64Constant(TypeInfo type, ulong value, SourceLocation location) : base(type, unchecked((long)value), location)
		{
			Value = value;
		}

		public UInt64Constant(Pipeline.Stages.PipelineStage stage, ulong value, SourceLocation location) : this(stage.ULong, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteUInt64(Value);
		}

		public override bool IsNullable() { return false; }

		public override ValueNode ConvertTo(bool isChecked, TypeInfo targetType)
		{
			return Constants.NumericConversion.FromUInt64(Value, isChecked, targetType, location);
		}

		public override void EmitLoadConstant(ILWriter il) { il.EmitLong(unchecked((long)Value)); }
	}
}
