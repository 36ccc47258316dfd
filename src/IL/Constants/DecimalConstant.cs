/*
 * Holds a decimal literal from a compiled console expression and turns it into IL, into other
 * numeric constant nodes and into text. Emit picks the cheapest constructor the value allows. It
 * looks each constructor up through the writer and emits nothing when that lookup yields null.
 * ConvertTo folds the value into a constant node of a requested numeric type, and GetLongKey is
 * not supported for this node.
 */
using System;
using System.Globalization;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Int64Literals;
using ModelTypes;
using DoubleLiterals;
using ILWriting;
using Dynamic.Conversion;
using Int32Literals;
using UInt32Literals;
using CharLiterals;
using Messages;
using ModelMethods;
using SByteLiterals;
using ByteLiterals;
using UInt64Literals;
using SingleLiterals;
using Int16Literals;
using UInt16Literals;

namespace IL.Constants
{
    internal class DecimalConstant : ValueNode
    {
        public readonly decimal DecimalValue;

        public DecimalConstant(TypeInfo type, decimal value, Context.SourceLocation location) : base(location)
        {
            this.type = type;
            DecimalValue = value;
        }

        public DecimalConstant(Pipeline.Stages.PipelineStage stage, decimal value, Context.SourceLocation location) : this(stage.Decimal, value, location)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Emit(ILWriter writer)
        {
            // GetBits returns four ints: the low, middle and high words of the 96-bit integer,
            // then a flags word with the scale in bits 16 to 23 and the sign in bit 31.
            int[] parts = decimal.GetBits(DecimalValue);
            int scale = (parts[3] >> 16) & 0xFF;
            AttributeBuilderSource ctor;

            // Only a scale of zero can take a one-argument constructor. 42m has scale 0 and takes
            // the int path, while 42.0m has scale 1 and falls through to the general path even
            // though its value is whole.
            if (scale == 0)
            {
                // A value in int range pushes a single int and calls the matching one-argument
                // constructor; if no constructor is found, nothing is emitted.
                if (DecimalValue <= int.MaxValue && DecimalValue >= int.MinValue)
                {
                    ctor = writer.lSmFKBJ91s().fR0457L91DA().DecimalFromIntConstructor.Resolve(fVQyfuNfgR);
                    if (ctor == null)
                        return;

                    writer.lsMWEnLGYY((int)DecimalValue);
                    writer.RoPW0xsPgn(OpCodes.Newobj, ctor);
                    return;
                }

                // A whole value outside int range but inside long range, such as 5000000000m,
                // pushes a long instead.
                if (DecimalValue <= long.MaxValue && DecimalValue >= long.MinValue)
                {
                    ctor = writer.lSmFKBJ91s().fR0457L91DA().DecimalFromLongConstructor.Resolve(fVQyfuNfgR);
                    if (ctor == null)
                        return;

                    writer.WLfWtZlsaQ((long)DecimalValue);
                    writer.RoPW0xsPgn(OpCodes.Newobj, ctor);
                    return;
                }
            }

            // The general path pushes the three mantissa words, then the sign, then the scale,
            // matching decimal's five-part layout. For 1.5m that is 15, 0, 0, 0, 1.
            writer.lsMWEnLGYY(parts[0]);
            writer.lsMWEnLGYY(parts[1]);
            writer.lsMWEnLGYY(parts[2]);
            // The arithmetic shift turns the sign bit into -1 for a negative value and 0
            // otherwise.
            writer.lsMWEnLGYY(parts[3] >> 31);
            writer.lsMWEnLGYY(scale);

            ctor = writer.lSmFKBJ91s().fR0457L91DA().DecimalFromPartsConstructor.Resolve(fVQyfuNfgR);
            if (ctor == null)
                return;

            writer.RoPW0xsPgn(OpCodes.Newobj, ctor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsExactType()
        {
            // True only for a zero value, whatever its scale, so 0.00m also counts.
            return DecimalValue == decimal.Zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNullable()
        {
            // True only for negative values.
            return DecimalValue < decimal.Zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ValueNode ConvertTo(bool isChecked, TypeInfo targetType)
        {
            // The integral and char cases use explicit C# casts. These throw OverflowException
            // when the value is outside the target range, as 300m to Byte does, and drop the
            // fraction, so 2.9m to Int32 gives 2. Single and Double round to the nearest value
            // they can represent.
            switch (targetType.TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.SByte:
                    return new SByteConstant(targetType, (sbyte)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.Byte:
                    return new ByteConstant(targetType, (byte)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.Int16:
                    return new Int16Constant(targetType, (short)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.UInt16:
                    return new UInt16Constant(targetType, (ushort)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.Int32:
                    return new Int32Constant(targetType, (int)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.UInt32:
                    return new UInt32Constant(targetType, (uint)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.Int64:
                    return new Int64Constant(targetType, (long)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.UInt64:
                    return new UInt64Constant(targetType, (ulong)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.Char:
                    return new CharConstant(targetType, (char)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.Single:
                    return new FloatConstant(targetType, (float)DecimalValue, fVQyfuNfgR);
                case FieldDescriptor.FieldTypeCode.Double:
                    return new DoubleConstant(targetType, (double)DecimalValue, fVQyfuNfgR);
                // Any other type code yields null, so no constant conversion is produced.
                default:
                    return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object GetValue()
        {
            return DecimalValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string FormatValue()
        {
            // Invariant culture keeps the decimal point as '.' whatever the machine's locale, so
            // 1.5m is always written as 1.5 before the table suffix is appended.
            return DecimalValue.ToString(CultureInfo.InvariantCulture) + StringTable.XXj41KveaYT(43456);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override long GetLongKey()
        {
            // Decimal constants have no long key, so this always throws.
            throw new NotSupportedException();
        }
    }
}
