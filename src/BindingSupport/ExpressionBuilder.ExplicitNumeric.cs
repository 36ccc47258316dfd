/*
 * Chooses how to build an explicit numeric cast for the console's expression compiler, based on
 * the type codes of the source expression and the target type. An outer switch on the source code
 * leads to an inner switch or range test on the target code. Most pairs become a single
 * ConvertInstruction tagged with a ConversionKind. Pairs involving Decimal, IntPtr or UIntPtr are
 * built from ConvertNode wrappers instead, sometimes passing through an intermediate type taken
 * from the option set's selection. Any pair that is not listed returns null, so callers must treat
 * null as "no explicit cast available".
 */
using System.Runtime.CompilerServices;
using Data.Options;
using ModelTypes;
using Bindings;
using OpCodeRewriting;
using ExpressionModel;
using Code = FieldDescriptor.FieldTypeCode;
using Kind = OpCodeRewriting.ConvertInstruction.ConversionKind;

namespace BindingSupport
{
    internal static partial class ExpressionBuilder
    {
        /// <summary>
        /// Takes loosely typed arguments and casts them inside. Options must be an OptionSet,
        /// expression an Expression2 and targetType a TypeInfo, or an InvalidCastException follows.
        /// Options is cast only on the paths that need an intermediate type, so a wrong options
        /// object goes unnoticed on the other paths. Every return is either a freshly built node
        /// wrapping the source or null; the source expression itself is never returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Expression2 BuildExpression(object options, object expression, object targetType)
        {
            // A null expression passes this cast and then fails with a NullReferenceException when
            // its Type is read on the next step.
            var source = (Expression2)expression;

            // Dispatches on the source type first. Each case casts targetType separately, so when
            // the source code is unsupported, targetType is never examined.
            switch (source.Type.TypeCode())
            {
                // Byte converts explicitly only to SByte and Char. Every other target, including
                // Byte itself, falls to the default and yields null.
                case Code.Byte:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.U1_I1);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.U1_CH);
                        default: return null;
                    }
                }
                // SByte covers the unsigned targets and Char with one instruction each. The
                // pointer-sized target needs two steps.
                case Code.SByte:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.I1_U1);
                        case Code.UShort: return new ConvertInstruction(source, target, Kind.I1_U2);
                        case Code.UInt: return new ConvertInstruction(source, target, Kind.I1_U4);
                        case Code.ULong: return new ConvertInstruction(source, target, Kind.I1_U8);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.I1_CH);
                        // The cast to UIntPtr is done in two steps. First the value is widened to
                        // the ULong type from the options' selection using I1_U8. That instruction
                        // is then wrapped in a ConvertNode aimed at the target. For example, an
                        // sbyte holding -1 is first converted as a 64-bit unsigned value, and only
                        // then retyped as UIntPtr.
                        case Code.UIntPtr:
                            return new ConvertNode(new ConvertInstruction(source, ((OptionSet)options).GetSelection().ULong, Kind.I1_U8), target, target, true);
                        default: return null;
                    }
                }
                // Short uses the same shape as SByte, adding SByte and Byte targets, and reaches
                // UIntPtr through the same ULong intermediate.
                case Code.Short:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.I2_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.I2_U1);
                        case Code.UShort: return new ConvertInstruction(source, target, Kind.I2_U2);
                        case Code.UInt: return new ConvertInstruction(source, target, Kind.I2_U4);
                        case Code.ULong: return new ConvertInstruction(source, target, Kind.I2_U8);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.I2_CH);
                        // The intermediate type comes from the same selection, so the target's own
                        // type code is never used to pick the first step.
                        case Code.UIntPtr:
                            return new ConvertNode(new ConvertInstruction(source, ((OptionSet)options).GetSelection().ULong, Kind.I2_U8), target, target, true);
                        default: return null;
                    }
                }
                // UShort has no wider unsigned or pointer targets here. Only narrowing or
                // sign-changing targets and Char are accepted.
                case Code.UShort:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.U2_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.U2_U1);
                        case Code.Short: return new ConvertInstruction(source, target, Kind.U2_I2);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.U2_CH);
                        default: return null;
                    }
                }
                // Int reaches UIntPtr with the same two-step ULong construction as SByte and
                // Short. IntPtr is not listed, so it yields null.
                case Code.Int:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.I4_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.I4_U1);
                        case Code.Short: return new ConvertInstruction(source, target, Kind.I4_I2);
                        case Code.UShort: return new ConvertInstruction(source, target, Kind.I4_U2);
                        case Code.UInt: return new ConvertInstruction(source, target, Kind.I4_U4);
                        case Code.ULong: return new ConvertInstruction(source, target, Kind.I4_U8);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.I4_CH);
                        case Code.UIntPtr:
                            return new ConvertNode(new ConvertInstruction(source, ((OptionSet)options).GetSelection().ULong, Kind.I4_U8), target, target, true);
                        default: return null;
                    }
                }
                // UInt offers no Long, ULong or pointer cases, so those requests return null.
                case Code.UInt:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.U4_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.U4_U1);
                        case Code.Short: return new ConvertInstruction(source, target, Kind.U4_I2);
                        case Code.UShort: return new ConvertInstruction(source, target, Kind.U4_U2);
                        case Code.Int: return new ConvertInstruction(source, target, Kind.U4_I4);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.U4_CH);
                        default: return null;
                    }
                }
                // Long lists every integral target plus Char but neither pointer type, so a cast
                // to IntPtr or UIntPtr returns null.
                case Code.Long:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.I8_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.I8_U1);
                        case Code.Short: return new ConvertInstruction(source, target, Kind.I8_I2);
                        case Code.UShort: return new ConvertInstruction(source, target, Kind.I8_U2);
                        case Code.Int: return new ConvertInstruction(source, target, Kind.I8_I4);
                        case Code.UInt: return new ConvertInstruction(source, target, Kind.I8_U4);
                        case Code.ULong: return new ConvertInstruction(source, target, Kind.I8_U8);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.I8_CH);
                        default: return null;
                    }
                }
                case Code.ULong:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.U8_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.U8_U1);
                        case Code.Short: return new ConvertInstruction(source, target, Kind.U8_I2);
                        case Code.UShort: return new ConvertInstruction(source, target, Kind.U8_U2);
                        case Code.Int: return new ConvertInstruction(source, target, Kind.U8_I4);
                        case Code.UInt: return new ConvertInstruction(source, target, Kind.U8_U4);
                        case Code.Long: return new ConvertInstruction(source, target, Kind.U8_I8);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.U8_CH);
                        // Unlike the other pointer paths, the ULong to IntPtr path first passes
                        // the source and the selection's Long type to BindingFactory.Create. It
                        // then wraps that result in a three-argument ConvertNode rather than a
                        // ConvertInstruction.
                        case Code.IntPtr:
                            return new ConvertNode(BindingFactory.Create(source, ((OptionSet)options).GetSelection().Long), target, true);
                        default: return null;
                    }
                }
                // Char converts explicitly only to SByte, Byte and Short. UShort and every wider
                // target return null.
                case Code.Char:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.CH_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.CH_U1);
                        case Code.Short: return new ConvertInstruction(source, target, Kind.CH_I2);
                        default: return null;
                    }
                }
                // Float maps each integral target and Char to a single instruction. Decimal is the
                // one target built as a ConvertNode instead. Double is not listed, so it returns
                // null.
                case Code.Float:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.R4_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.R4_U1);
                        case Code.Short: return new ConvertInstruction(source, target, Kind.R4_I2);
                        case Code.UShort: return new ConvertInstruction(source, target, Kind.R4_U2);
                        case Code.Int: return new ConvertInstruction(source, target, Kind.R4_I4);
                        case Code.UInt: return new ConvertInstruction(source, target, Kind.R4_U4);
                        case Code.Long: return new ConvertInstruction(source, target, Kind.R4_I8);
                        case Code.ULong: return new ConvertInstruction(source, target, Kind.R4_U8);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.R4_CH);
                        case Code.Decimal: return new ConvertNode(source, target, true);
                        default: return null;
                    }
                }
                // Double mirrors Float and also narrows to Float through R8_R4.
                case Code.Double:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte: return new ConvertInstruction(source, target, Kind.R8_I1);
                        case Code.Byte: return new ConvertInstruction(source, target, Kind.R8_U1);
                        case Code.Short: return new ConvertInstruction(source, target, Kind.R8_I2);
                        case Code.UShort: return new ConvertInstruction(source, target, Kind.R8_U2);
                        case Code.Int: return new ConvertInstruction(source, target, Kind.R8_I4);
                        case Code.UInt: return new ConvertInstruction(source, target, Kind.R8_U4);
                        case Code.Long: return new ConvertInstruction(source, target, Kind.R8_I8);
                        case Code.ULong: return new ConvertInstruction(source, target, Kind.R8_U8);
                        case Code.Char: return new ConvertInstruction(source, target, Kind.R8_CH);
                        case Code.Float: return new ConvertInstruction(source, target, Kind.R8_R4);
                        case Code.Decimal: return new ConvertNode(source, target, true);
                        default: return null;
                    }
                }
                // Decimal never uses a ConversionKind. Every accepted target is handled with the
                // same ConvertNode, which carries both the source type and the target.
                case Code.Decimal:
                {
                    var target = (TypeInfo)targetType;
                    var targetCode = target.TypeCode();
                    // The test depends on the declaration order of the type-code enum, so any code
                    // declared from Byte through Double inclusive is accepted. Reordering that
                    // enum silently changes which casts succeed. For example, Decimal to Int
                    // builds a ConvertNode only if Int is declared between Byte and Double.
                    if (targetCode >= Code.Byte && targetCode <= Code.Double)
                    {
                        return new ConvertNode(source, source.Type, target, true);
                    }
                    return null;
                }
                // IntPtr is cast only to UInt or ULong, and each time through an intermediate type
                // from the selection. A ConvertNode first retypes the value as Int or Long, and
                // BindingFactory.Create then produces the final target.
                case Code.IntPtr:
                {
                    var target = (TypeInfo)targetType;
                    if (target.TypeCode() == Code.UInt)
                    {
                        // For UInt, the signed 32-bit Int from the selection sits in the middle,
                        // not the unsigned target itself.
                        return BindingFactory.Create(new ConvertNode(source, source.Type, ((OptionSet)options).GetSelection().Int, true), target);
                    }
                    if (target.TypeCode() == Code.ULong)
                    {
                        return BindingFactory.Create(new ConvertNode(source, source.Type, ((OptionSet)options).GetSelection().Long, true), target);
                    }
                    return null;
                }
                // UIntPtr always narrows first to the selection's UInt through a ConvertNode,
                // except for Long, which goes through ULong. SByte and Short then need an ordinary
                // U4 instruction, while Int needs BindingFactory.Create.
                case Code.UIntPtr:
                {
                    var target = (TypeInfo)targetType;
                    switch (target.TypeCode())
                    {
                        case Code.SByte:
                            // Tracing a UIntPtr to SByte cast: ConvertNode retypes the value as
                            // UInt, then U4_I1 narrows that 32-bit value to SByte.
                            return new ConvertInstruction(new ConvertNode(source, source.Type, ((OptionSet)options).GetSelection().UInt, true), target, Kind.U4_I1);
                        case Code.Short:
                            return new ConvertInstruction(new ConvertNode(source, source.Type, ((OptionSet)options).GetSelection().UInt, true), target, Kind.U4_I2);
                        case Code.Int:
                            return BindingFactory.Create(new ConvertNode(source, source.Type, ((OptionSet)options).GetSelection().UInt, true), target);
                        case Code.UInt:
                            // Only this target is reached with one ConvertNode and no
                            // intermediate, because it already is the type the other branches pass
                            // through.
                            return new ConvertNode(source, source.Type, target, true);
                        case Code.Long:
                            return BindingFactory.Create(new ConvertNode(source, source.Type, ((OptionSet)options).GetSelection().ULong, true), target);
                        default: return null;
                    }
                }
                // Any source code not listed above, numeric or not, ends here and yields null.
                default:
                    return null;
            }
        }
    }
}
