/*
 * Holds a numeric literal as a double but presents it as a single-precision float, because every
 * member that reports a float reads Value, which narrows RawValue on each call. The node can be
 * written to a binary stream with EmitPush, loaded onto the IL stack with EmitLoadConstant, or
 * turned into a node of another numeric type through FindConversion and ConvertTo. Conversions to
 * double go back to RawValue, so they keep the precision stored here. Integer targets can be
 * range-checked first and throw OverflowException when the caller asks for checked behaviour.
 */
using System;
using System.Globalization;
using System.Reflection.Emit;

namespace SingleLiterals
{
    internal class FloatConstant : Dynamic.Conversion.ValueNode
    {
        /// <summary>
        /// Stored at double precision, while Value rounds it to float on every read, so the two can
        /// differ: 0.1 stays 0.1 here, but Value becomes the nearest float to 0.1.
        /// </summary>
        public readonly double RawValue;

        public FloatConstant(ModelTypes.TypeInfo type, double value, Context.SourceLocation location) : base(location)
        {
            this.type = type;
            RawValue = value;
        }

        public FloatConstant(Pipeline.Stages.PipelineStage stage, double value, Context.SourceLocation location) : this(stage.Float, value, location)
        {
        }

        /// <summary>
        /// Only a double target is handled here. It builds a DoubleConstant from RawValue rather
        /// than Value, so the widened literal keeps every digit held in RawValue. Every other
        /// target is passed to the base class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dynamic.Conversion.ValueNode FindConversion(ModelTypes.TypeInfo targetType)
        {
            if (targetType.TypeCode() == FieldDescriptor.FieldTypeCode.Double)
            {
                return new DoubleLiterals.DoubleConstant(targetType, RawValue, this.Source);
            }

            return base.FindConversion(targetType);
        }

        /// <summary>
        /// Writes only the float-rounded Value as a single; the context, source type and target
        /// type are not consulted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void EmitPush(MemberContexts.VisitContext context, Serialization.BinaryBufferWriter writer, 
                                            ModelTypes.TypeInfo sourceType, ModelTypes.TypeInfo targetType)
        {
            writer.WriteSingle(this.Value);
        }

        /// <summary>
        /// Emits ldc.r4, so the IL stack receives the same rounded Value that EmitPush writes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void EmitLoadConstant(ILWriting.ILWriter il)
        {
            il.EmitSingle(OpCodes.Ldc_R4, this.Value);
        }

        public float Value
        {
            // Narrows on each access instead of caching the result, which is why every member that
            // reports a float calls through here.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (float)this.RawValue;
            }
        }

        /// <summary>
        /// Returns a boxed float, not a double, so callers that unbox the result must expect
        /// System.Single.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object GetValue()
        {
            return this.Value;
        }

        /// <summary>
        /// The invariant culture keeps the decimal separator a period whatever locale the game runs
        /// under.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string FormatValue()
        {
            return this.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Always throws NotSupportedException, so this node offers no long key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override long GetLongKey()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True only when Value compares equal to 0f, which includes negative zero; NaN gives
        /// false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsExactType()
        {
            return this.Value == 0f;
        }

        /// <summary>
        /// True only when Value is below zero; NaN and negative zero both give false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsNullable()
        {
            return this.Value < 0f;
        }

        /// <summary>
        /// Chooses the result by the target's type code and copies this node's source into the new
        /// node. When isChecked is set, integer and char targets are first tested against their
        /// range on Value, and a value out of range throws OverflowException. Otherwise the result
        /// is cast from RawValue, truncating toward zero, so 3.7 becomes 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dynamic.Conversion.ValueNode ConvertTo(bool isChecked, ModelTypes.TypeInfo targetType)
        {
            switch (targetType.TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.Byte:
                    // NaN needs its own test because every comparison with NaN is false, so
                    // without it a NaN would pass the range check.
                    if (isChecked && (this.Value < 0f || this.Value > 255f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new ByteLiterals.ByteConstant(targetType, (byte)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Sbyte:
                    if (isChecked && (this.Value < -128f || this.Value > 127f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new SByteLiterals.SByteConstant(targetType, (sbyte)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Short:
                    if (isChecked && (this.Value < -32768f || this.Value > 32767f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new Int16Literals.Int16Constant(targetType, (short)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Ushort:
                    if (isChecked && (this.Value < 0f || this.Value > 65535f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new UInt16Literals.UInt16Constant(targetType, (ushort)this.RawValue, this.GetSource());
                // Char shares the ushort range and is reached through a ushort cast.
                case FieldDescriptor.FieldTypeCode.Char:
                    if (isChecked && (this.Value < 0f || this.Value > 65535f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new CharLiterals.CharConstant(targetType, (char)(ushort)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Int:
                    // The bounds are written as float literals because they are compared with the
                    // float Value.
                    if (isChecked && (this.Value < -2.1474836E+09f || this.Value > 2.1474836E+09f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new Int32Literals.Int32Constant(targetType, (int)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Uint:
                    if (isChecked && (this.Value < 0f || this.Value > 4.2949673E+09f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new UInt32Literals.UInt32Constant(targetType, (uint)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Long:
                    if (isChecked && (this.Value < -9.223372E+18f || this.Value > 9.223372E+18f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new Int64Literals.Int64Constant(targetType, (long)this.RawValue, this.GetSource());
                case FieldDescriptor.FieldTypeCode.Ulong:
                    if (isChecked && (this.Value < 0f || this.Value > 1.8446744E+19f || float.IsNaN(this.Value)))
                    {
                        throw new OverflowException();
                    }
                    return new UInt64Literals.UInt64Constant(targetType, (ulong)this.RawValue, this.GetSource());
                // A float target is this node's own type, so no new node is made and null is
                // returned.
                case FieldDescriptor.FieldTypeCode.Float:
                    return null;
                // Built from RawValue, not Value, matching FindConversion.
                case FieldDescriptor.FieldTypeCode.Double:
                    return new DoubleLiterals.DoubleConstant(targetType, this.RawValue, this.GetSource());
                // There is no isChecked test here, because the explicit double-to-decimal cast
                // itself throws OverflowException for NaN, infinity or a magnitude beyond the
                // decimal range.
                case FieldDescriptor.FieldTypeCode.Decimal:
                    return new IL.Constants.DecimalConstant(targetType, (decimal)this.RawValue, this.GetSource());
                // Any type code not listed above yields null rather than an exception.
                default:
                    return null;
            }
        }
    }
}
