/*
 * ScopedEmitter builds the base expression-tree form with the CheckedScope flag set, and the using block restores
 * it when the visit returns or throws. Emit pushes expr and converts it to a native int index.
 * uint is zero-extended without a check, while long and ulong use overflow-checked conversions
 * that throw at run time if the value does not fit. Any other type code throws while code is being
 * emitted.
 */
namespace Emit.Scoped {
    internal partial class ScopedEmitter : ConversionWrappers.EmitterBase {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet options) {
            using (Data.Options.OptionSet.FlagScope scope = options.Set(Data.Options.OptionSet.OptionFlags.CheckedScope))
            {
                return base.VisitCallSite(options);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Emit(ILWriting.ILWriter writer) {
            expr.Emit(writer);
            switch (expr.Type.TypeCode())
            {
            // Every uint value fits a native unsigned int, so no overflow check is needed.
            case FieldDescriptor.FieldTypeCode.UInt:
                writer.Emit(System.Reflection.Emit.OpCodes.Conv_U);
                break;
            case FieldDescriptor.FieldTypeCode.Long:
                writer.Emit(System.Reflection.Emit.OpCodes.Conv_Ovf_I);
                break;
            // The unsigned checked form treats the source as unsigned, so a ulong of 2^63 exceeds
            // the native int maximum even on 64-bit and throws.
            case FieldDescriptor.FieldTypeCode.ULong:
                writer.Emit(System.Reflection.Emit.OpCodes.Conv_Ovf_I_Un);
                break;
            // Int and every code not listed fall here, and the exception carries this node's type,
            // not the type of expr.
            default:
                throw new Configuration.ConfigurationException(Messages.StringTable.GetString(121440), new object[]
                {
                    type
                });
            }
        }
    }
}
