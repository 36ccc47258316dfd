/*
 * Holds a double-precision literal and is the node that FloatConstant produces when it widens to
 * double. It writes the value as eight bytes to a binary stream, emits it with ldc.r8, and
 * converts it to other numeric literal nodes through ConvertTo. ConvertTo mirrors the float
 * version but tests ranges on the double itself and can also narrow to float. Narrowing to float
 * is unchecked, and integer targets throw OverflowException only when the caller passes isChecked.
 */
using System;
using System.Globalization;
using System.Reflection.Emit;

namespace DoubleLiterals
{
    internal class DoubleConstant : Dynamic.Conversion.ValueNode
    {
        /// <summary>
        /// The value itself; unlike FloatConstant, no narrowing property sits between this field
        /// and the members below.
        /// </summary>
        public readonly double RawValue;

        public DoubleConstant(ModelTypes.TypeInfo type, double value, Context.SourceLocation location) : base(location)
        {
            this.type = type;
            RawValue = value;
        }

        public DoubleConstant(Pipeline.Stages.PipelineStage stage, double value, Context.SourceLocation location) : this(stage.Double, value, location)
        {
        }

        /// <summary>
        /// Writes RawValue as a double; the other arguments are not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, 
                                            ModelTypes.TypeInfo sourceType, ModelTypes.TypeInfo targetType)
        {
            writer.WriteDouble(this.RawValue);
        }

        /// <summary>
        /// ldc.r8 carries the full double, the same value that EmitPush writes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void EmitLoadConstant(ILWriting.ILWriter il)
        {
            il.EmitDouble(OpCodes.Ldc_R8, this.RawValue);
        }

        /// <summary>
        /// Boxes a double, so callers that unbox must expect System.Double.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object GetValue()
        {
            return this.RawValue;
        }

        /// <summary>
        /// The invariant culture makes the text use a period as the decimal separator in any
        /// locale.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string FormatValue()
        {
            return this.RawValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override long GetLongKey()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True only for a value equal to 0.0, including negative zero; NaN gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsExactType()
        {
            return this.RawValue == 0.0;
        }

        /// <summary>
        /// True only for values below zero; NaN gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsNullable()
        {
            return this.RawValue < 0.0;
        }

        /// <summary>
        /// Switches on the target's type code and passes this node's source to the new node. When
        /// isChecked is set, integer and char targets are range-tested on RawValue and throw
        /// OverflowException on failure. The cast then truncates toward zero, so -2.9 becomes -2
        /// for an int target.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dynamic.Conversion.ValueNode ConvertTo(bool isChecked, ModelTypes.TypeInfo targetType)
        {
            switch (targetType.TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.Byte:
                    // The explicit IsNaN test is needed because NaN fails every comparison and
                    // would otherwise slip past the bounds.
                    if (isChecked && (this.RawValue < 0.0 || this.RawValue > (double)byte.MaxValue || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new ByteLiterals.ByteConstant(targetType, (byte)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Sbyte:
                    if (isChecked && (this.RawValue < -128.0 || this.RawValue > (double)sbyte.MaxValue || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new SByteLiterals.SByteConstant(targetType, (sbyte)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Short:
                    if (isChecked && (this.RawValue < -32768.0 || this.RawValue > 32767.0 || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new Int16Literals.Int16Constant(targetType, (short)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Ushort:
                    if (isChecked && (this.RawValue < 0.0 || this.RawValue > (double)ushort.MaxValue || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new UInt16Literals.UInt16Constant(targetType, (ushort)this.RawValue, this.GetSource());
                // Char uses the ushort bounds and is cast through ushort.
                case FieldDescriptor.FieldTypeCode.Char:
                    if (isChecked && (this.RawValue < 0.0 || this.RawValue > (double)ushort.MaxValue || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new CharLiterals.CharConstant(targetType, (char)(ushort)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Int:
                    if (isChecked && (this.RawValue < -2147483648.0 || this.RawValue > 2147483647.0 || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new Int32Literals.Int32Constant(targetType, (int)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Uint:
                    if (isChecked && (this.RawValue < 0.0 || this.RawValue > 4294967295.0 || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new UInt32Literals.UInt32Constant(targetType, (uint)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Long:
                    // The long and ulong bounds are written as double literals because the
                    // comparison is done in double.
                    if (isChecked && (this.RawValue < -9.223372036854776E+18 || this.RawValue > 9.223372036854776E+18 || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new Int64Literals.Int64Constant(targetType, (long)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Ulong:
                    if (isChecked && (this.RawValue < 0.0 || this.RawValue > 1.8446744073709552E+19 || double.IsNaN(this.RawValue)))
                    {
                        throw new OverflowException();
                    }
                    return new UInt64Literals.UInt64Constant(targetType, (ulong)this.RawValue, this.GetSource());
                // Narrowing has no range test. A value too large for float becomes infinity, and
                // smaller differences are rounded, so 0.1 becomes the nearest float to 0.1.
                case FieldDescriptor.FieldTypeCode.Float:
                    return new SingleLiterals.FloatConstant(targetType, (float)this.RawValue, this.GetSource());
                // A double target is the same type as this node, so null is returned and no copy
                // is made.
                case FieldDescriptor.FieldTypeCode.Double:
                    return null;
                // This case is also unchecked, because the decimal cast throws OverflowException
                // by itself for NaN, infinity or values beyond the decimal range.
                case FieldDescriptor.FieldTypeCode.Decimal:
                    return new IL.Constants.DecimalConstant(targetType, (decimal)this.RawValue, this.GetSource());
                // Type codes not listed above give null.
                default:
                    return null;
            }
        }
    }
}
