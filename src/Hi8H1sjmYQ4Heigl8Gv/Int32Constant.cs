/*
 * A constant of a signed 32-bit integer type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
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

		public override void EmitPush(Reflection2.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteInt32(Value);
		}
	}
}
