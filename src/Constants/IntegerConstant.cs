/*
 * Base of the integer and char constant nodes. The value is also kept widened to 64 bits (an
 * unsigned 64-bit value bit for bit), which gives the key, the zero and negative tests, the text,
 * the conversions to other numeric constants with C# cast semantics (NumericConversion; checked
 * conversions throw OverflowException) and the ldc that loads it.
 */
using System;
using System.Globalization;
using Context;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;

namespace Constants
{
	public abstract class IntegerConstant : ValueNode
	{
		private readonly long bits;

		protected IntegerConstant(TypeInfo type, long bits, SourceLocation location) : base(location)
		{
			this.type = type;
			this.bits = bits;
		}

		public override long GetLongKey() { return bits; }

		public override string FormatValue() { return Convert.ToString(GetValue(), CultureInfo.InvariantCulture); }

		// Zero and negative tests (IsExactType / IsNullable), as the other constant kinds answer them.
		public override bool IsExactType() { return bits == 0; }

		public override bool IsNullable() { return bits < 0; }

		public override ValueNode ConvertTo(bool isChecked, TypeInfo targetType)
		{
			return NumericConversion.FromInt64(bits, isChecked, targetType, location);
		}

		public override void EmitLoadConstant(ILWriter il)
		{
			il.EmitInt(unchecked((int)bits));
		}
	}
}
