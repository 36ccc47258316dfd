/*
 * A constant of a signed 8-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;

namespace SByteLiterals
{
	public class SByteConstant : Constants.IntegerConstant
	{
		public readonly sbyte Value;

		public SByteConstant(TypeInfo type, sbyte value, SourceLocation location) : base(type, value, location)
		{
			Value = value;
		}

		public SByteConstant(Pipeline.Stages.PipelineStage stage, sbyte value, SourceLocation location) : this(stage.SByte, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteSByte(Value);
		}
	}
}
