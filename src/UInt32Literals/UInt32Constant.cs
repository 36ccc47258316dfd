/*
 * A constant of an unsigned 32-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;

namespace UInt32Literals
{
	public class UInt32Constant : Constants.IntegerConstant
	{
		public readonly uint Value;

		public UInt32Constant(TypeInfo type, uint value, SourceLocation location) : base(type, value, location)
		{
			Value = value;
		}

		public UInt32Constant(Pipeline.Stages.PipelineStage stage, uint value, SourceLocation location) : this(stage.UInt, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteUInt32(Value);
		}
	}
}
