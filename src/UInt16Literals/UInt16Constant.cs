/*
 * A constant of an unsigned 16-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;

namespace UInt16Literals
{
	public class UInt16Constant : Constants.IntegerConstant
	{
		public readonly ushort Value;

		public UInt16Constant(TypeInfo type, ushort value, SourceLocation location) : base(type, value, location)
		{
			Value = value;
		}

		public UInt16Constant(Pipeline.Stages.PipelineStage stage, ushort value, SourceLocation location) : this(stage.UShort, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteUInt16(Value);
		}
	}
}
