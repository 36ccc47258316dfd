/*
 * A constant of an unsigned 8-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;

namespace ByteLiterals
{
	public class ByteConstant : Constants.IntegerConstant
	{
		public readonly byte Value;

		public ByteConstant(TypeInfo type, byte value, SourceLocation location) : base(type, value, location)
		{
			Value = value;
		}

		public ByteConstant(Pipeline.Stages.PipelineStage stage, byte value, SourceLocation location) : this(stage.Byte, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteByte(Value);
		}
	}
}
