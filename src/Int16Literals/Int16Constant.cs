/*
 * A constant of a signed 16-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;

namespace Int16Literals
{
	public class Int16Constant : Constants.IntegerConstant
	{
		public readonly short Value;

		public Int16Constant(TypeInfo type, short value, SourceLocation location) : base(type, value, location)
		{
			Value = value;
		}

		public Int16Constant(Pipeline.Stages.PipelineStage stage, short value, SourceLocation location) : this(stage.Short, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteInt16(Value);
		}
	}
}
