/*
 * A constant of the char type: keeps the value and writes it to an attribute
 * blob (EmitPush); the rest is IntegerConstant's.
 */
using Context;
using ModelTypes;

namespace CharLiterals
{
	public class CharConstant : Constants.IntegerConstant
	{
		public readonly char Value;

		public CharConstant(TypeInfo type, char value, SourceLocation location) : base(type, value, location)
		{
			Value = value;
		}

		public CharConstant(Pipeline.Stages.PipelineStage stage, char value, SourceLocation location) : this(stage.Char, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteUInt16((ushort)Value);
		}
	}
}
