/*
 * A bool constant: keeps the value, writes it to an attribute blob, loads it as ldc.i4 0/1 and,
 * used as a condition, jumps or falls through without evaluating anything. It converts to no
 * other type.
 */
using System.Reflection.Emit;
using Context;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;

namespace BoolLiterals
{
	public class BoolNodeBase : ValueNode
	{
		public readonly bool Value;

		public BoolNodeBase(TypeInfo type, bool value, SourceLocation location) : base(location)
		{
			this.type = type;
			Value = value;
		}

		public BoolNodeBase(Pipeline.Stages.PipelineStage stage, bool value, SourceLocation location) : this(stage.Boolean, value, location)
		{
		}

		public override object GetValue() { return Value; }

		public override long GetLongKey() { return Value ? 1 : 0; }

		public override string FormatValue() { return Value ? bool.TrueString.ToLowerInvariant() : bool.FalseString.ToLowerInvariant(); }

		public override bool IsExactType() { return !Value; }

		public override bool IsNullable() { return false; }

		public override ValueNode ConvertTo(bool isChecked, TypeInfo targetType) { return null; }

		public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, TypeInfo sourceType, TypeInfo targetType)
		{
			writer.WriteBoolean(Value);
		}

		public override void EmitLoadConstant(ILWriter il)
		{
			il.EmitInt(Value ? 1 : 0);
		}

		// A constant condition: jump when it equals onTrue, else nothing.
		public override void EmitBranch(ILWriter writer, Label label, bool onTrue)
		{
			if (Value == onTrue)
			{
				writer.Emit(OpCodes.Br, label);
			}
		}
	}
}
