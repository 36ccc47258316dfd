/*
 * Increment or decrement of a variable (++x, --x, x++, x--): Kind bit 1 selects decrement, bit 2
 * the postfix form. Resolving the operation (jd3tbbCNwD) checks that the operand is a numeric
 * value and takes its type; the operation itself (m3MaqkO4pcM) adds or subtracts one from the
 * value on the stack. Lifted (nullable) forms override both around the unwrapped value.
 */
using System.Reflection.Emit;
using Context;
using DQt3pIdq8jZQtE08W4t;
using Trees2;
namespace RslFl6twdcKUfKPvZhe
{
	public class NumericNode : Expression2
	{
		public enum NumericKind
		{
			Zero,
			One
		}

		public readonly NumericKind Kind;

		public Expression2 B4YtxFFHKx;

		public NumericNode(NumericKind kind, Expression2 operand, SourceLocation location)
		{
			Kind = kind;
			B4YtxFFHKx = operand;
			this.location = location;
		}

		public bool IsDecrement()
		{
			return ((int)Kind & 1) != 0;
		}

		public bool IsPostfix()
		{
			return ((int)Kind & 2) != 0;
		}

		protected override Expression2 ResolveNode(Data.Options.OptionSet options)
		{
			B4YtxFFHKx = B4YtxFFHKx.Resolve(options);
			if (B4YtxFFHKx == null)
			{
				return null;
			}
			return jd3tbbCNwD(options);
		}

		// The operand must be numeric; the result has the operand's type.
		protected virtual Expression2 jd3tbbCNwD(Data.Options.OptionSet options)
		{
			if (B4YtxFFHKx.Type == null || !B4YtxFFHKx.Type.IsNumeric())
			{
				return null;
			}
			Type = B4YtxFFHKx.Type;
			return this;
		}

		// Adds or subtracts one, in the operand type's width, from the value on the stack.
		protected virtual void m3MaqkO4pcM(ILWriter writer)
		{
			switch (Type.TypeCode())
			{
				case FieldDescriptor.FieldTypeCode.Int64:
				case FieldDescriptor.FieldTypeCode.UInt64:
					writer.EmitLong(1L);
					break;
				case FieldDescriptor.FieldTypeCode.Single:
					writer.EmitSingle(OpCodes.Ldc_R4, 1f);
					break;
				case FieldDescriptor.FieldTypeCode.Double:
					writer.EmitDouble(OpCodes.Ldc_R8, 1.0);
					break;
				default:
					writer.Emit(OpCodes.Ldc_I4_1);
					break;
			}
			writer.Emit(IsDecrement() ? OpCodes.Sub : OpCodes.Add);
		}
	}
}
