/*
 * A constant of an unsigned 16-bit integer type: keeps the value, writes it to an attribute blob
 * (EmitPush), loads it with ldc (EmitLoadConstant) and converts it to other numeric constants with
 * C# cast semantics (ConvertTo; checked conversions throw OverflowException).
 */
using System.Globalization;
using Context;
using Descriptors2;
using DQt3pIdq8jZQtE08W4t;
using Dynamic.Conversion;

namespace UInt16Literals
{
	public class UInt16Constant : ValueNode
	{
		public readonly ushort Value;

		public UInt16Constant(TypeInfo type, ushort value, SourceLocation location) : base(location)
		{
			this.type = type;
			Value = value;
		}

		public UInt16Constant(Pipeline.Stages.PipelineStage stage, ushort value, SourceLocation location) : this(stage.UShort, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override long GetLongKey() { return Value; }

		public override string FormatValue() { return Value.ToString(CultureInfo.InvariantCulture); }

		// Zero and negative tests (IsExactType / IsNullable), as the other constant kinds answer them.
		public override bool IsExactType() { return Value == 0; }

		public override bool IsNullable() { return false; }

		public override ValueNode ConvertTo(bool isChecked, TypeInfo targetType)
		{
			return Constants.NumericConversion.FromInt64((long)Value, isChecked, targetType, location);
		}

		public override void EmitPush(Reflection2.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteUInt16(Value);
		}

		public override void EmitLoadConstant(ILWriter il)
		{
			il.EmitInt(Value);
		}
	}
}
