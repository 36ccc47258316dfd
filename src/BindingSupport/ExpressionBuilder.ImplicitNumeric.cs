/*
 * Maps a pair of field type codes to the node that converts a value of the first type into the
 * second. BuildConversion switches on the source type code, then on the target type code. For each
 * supported pair it picks one of four results: a ConvertInstruction carrying one conversion
 * opcode, a BinaryInstruction carrying an unsigned-to-float opcode followed by a width opcode, a
 * ConvertNode for any Decimal target, or a call to BindingFactory.Create where no opcode is
 * chosen. Every supported pair returns Constants.OperandBase.Terminal when the expression is null.
 * Every unsupported pair returns null whatever the expression is. Apart from reading Terminal, the
 * method keeps no state and depends only on its three arguments.
 */
using System;
using UnityEngine;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Bindings;
using Instructions;

namespace BindingSupport
{
    using FieldTypeCode = FieldDescriptor.FieldTypeCode;

    internal static partial class ExpressionBuilder
    {
        /// <summary>
        /// The JIT never inlines this method into its callers. All three parameters are typed
        /// object. sourceType and targetType are cast to ModelTypes.TypeInfo where they are used,
        /// so any other object type makes the cast throw InvalidCastException. expression is cast
        /// to ExpressionModel.Expression2 only in branches that build an instruction or node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ExpressionModel.Expression2 BuildConversion(object expression, object sourceType, object targetType)
        {
            // Only the source code is read here, and the target code is read inside each case. A
            // source with no case, such as Double or Decimal, therefore returns null at the outer
            // default without looking at the target. Identity pairs such as Int32 to Int32 have no
            // inner case either and also return null.
            switch (((ModelTypes.TypeInfo)sourceType).TypeCode())
            {
                case FieldTypeCode.Char:
                    // Char targets split three ways: UInt16 and the 32-bit integers get no opcode,
                    // the 64-bit integers and floats get one width opcode, and Decimal gets a
                    // ConvertNode. Any other target, Int16, Byte or SByte included, returns null.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.UInt16:
                        case FieldTypeCode.Int32:
                        case FieldTypeCode.UInt32:
                            // The null check comes after the type match. A null expression with a
                            // supported pair yields Terminal, while the same null expression with
                            // an unsupported pair reaches default and yields null. Every later
                            // supported case keeps this order.
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // No opcode is chosen for these targets; the still-uncast expression
                            // and targetType go straight to BindingFactory.Create.
                            return BindingFactory.Create(expression, targetType);
                        case FieldTypeCode.Int64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // A char value is at most 65535, so sign-extending Conv_I8 here and
                            // zero-extending Conv_U8 below give the same number, e.g. 'A' (65)
                            // becomes 65 either way.
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_I8);
                        case FieldTypeCode.UInt64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_U8);
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // Decimal targets never get an opcode in any branch; ConvertNode takes
                            // only the expression and target type, with no instruction.
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        default:
                            return null;
                    }
                case FieldTypeCode.SByte:
                    // Every integer target of SByte uses a sign-extending opcode: -1 as sbyte
                    // stays -1 as Int16 through Conv_I2, as Int32 through Conv_I4 and as Int64
                    // through Conv_I8. No unsigned target is listed, so SByte to Byte, UInt16,
                    // UInt32 or UInt64 returns null.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.Int16:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_I2);
                        case FieldTypeCode.Int32:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_I4);
                        case FieldTypeCode.Int64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_I8);
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        default:
                            return null;
                    }
                case FieldTypeCode.Byte:
                    // Byte values 0 to 255 fit every target in the shared case below, so Int16,
                    // UInt16, Int32 and UInt32 take the BindingFactory path with no opcode.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.Int16:
                        case FieldTypeCode.UInt16:
                        case FieldTypeCode.Int32:
                        case FieldTypeCode.UInt32:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return BindingFactory.Create(expression, targetType);
                        case FieldTypeCode.Int64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_I8);
                        case FieldTypeCode.UInt64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // Conv_U8 zero-extends, so byte 200 becomes 200UL. The Int64 case
                            // above uses Conv_I8 and gives the same 200L, because a byte is never
                            // negative.
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_U8);
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        default:
                            return null;
                    }
                case FieldTypeCode.Int16:
                    // Only Int32 is reached without an opcode, since an Int16 such as -300 has the
                    // same value as an Int32. Unsigned targets are absent, so Int16 to UInt16,
                    // UInt32 or UInt64 returns null.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.Int32:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return BindingFactory.Create(expression, targetType);
                        case FieldTypeCode.Int64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // Conv_I8 sign-extends, keeping -300 as -300L.
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_I8);
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        default:
                            return null;
                    }
                case FieldTypeCode.UInt16:
                    // UInt16 values 0 to 65535 fit both Int32 and UInt32, which share the
                    // BindingFactory path. Int16 is not listed and returns null.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.Int32:
                        case FieldTypeCode.UInt32:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return BindingFactory.Create(expression, targetType);
                        case FieldTypeCode.Int64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_I8);
                        case FieldTypeCode.UInt64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_U8);
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        default:
                            return null;
                    }
                case FieldTypeCode.Int32:
                    // Int32 widens only to Int64 among the integers, through sign-extending
                    // Conv_I8. UInt32 and UInt64 targets return null.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.Int64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_I8);
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // Conv_R4 rounds to single precision, so an Int32 of 16777217 becomes
                            // 16777216f. Double through Conv_R8 holds every Int32 exactly.
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        // Any target not matched above, Int32 itself included, returns null
                        // whatever the expression.
                        default:
                            return null;
                    }
                case FieldTypeCode.UInt32:
                    // Every UInt32 branch has to read the value as unsigned, because Conv_I8,
                    // Conv_R4 and Conv_R8 treat a 32-bit stack value as signed.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.Int64:
                        case FieldTypeCode.UInt64:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // Int64 and UInt64 share Conv_U8, because only zero-extension keeps
                            // the value: 4294967295u becomes 4294967295L, whereas Conv_I8 would
                            // yield -1L.
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_U8);
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // BinaryInstruction carries two opcodes in order. Conv_R_Un first
                            // turns the bits into a float read as unsigned, then Conv_R4 narrows
                            // it to single. Without Conv_R_Un, 4294967295u would convert as -1.
                            return new BinaryInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R_Un, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // Same pair with Conv_R8 as the second opcode: 4294967295u becomes
                            // 4294967295.0.
                            return new BinaryInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R_Un, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        default:
                            return null;
                    }
                case FieldTypeCode.Int64:
                    // Int64 has no integer targets. Only Single, Double and Decimal are matched,
                    // so Int64 to UInt64 returns null.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            // Conversions from 64 bits can round. For example, Conv_R8 below turns
                            // 9007199254740993L into 9007199254740992.0, and Conv_R4 here loses
                            // more.
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        default:
                            return null;
                    }
                case FieldTypeCode.UInt64:
                    // UInt64 mirrors the UInt32 floating cases. Conv_R_Un reads all 64 bits as
                    // unsigned, so 18446744073709551615UL becomes about 1.8446744073709552E19
                    // rather than -1. Int64 and every other integer target return null.
                    switch (((ModelTypes.TypeInfo)targetType).TypeCode())
                    {
                        case FieldTypeCode.Single:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new BinaryInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R_Un, OpCodes.Conv_R4);
                        case FieldTypeCode.Double:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new BinaryInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R_Un, OpCodes.Conv_R8);
                        case FieldTypeCode.Decimal:
                            if (expression == null)
                            {
                                return Constants.OperandBase.Terminal;
                            }
                            return new ConvertNode((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType);
                        default:
                            return null;
                    }
                case FieldTypeCode.Single:
                    // Single converts only to Double. The target is tested with one if instead of
                    // a switch, and every other target, Decimal included, returns null before the
                    // expression is examined.
                    if (((ModelTypes.TypeInfo)targetType).TypeCode() != FieldTypeCode.Double)
                    {
                        return null;
                    }
                    if (expression == null)
                    {
                        return Constants.OperandBase.Terminal;
                    }
                    // Conv_R8 widens exactly, so 0.1f becomes 0.10000000149011612, the double
                    // holding the same binary value.
                    return new ConvertInstruction((ExpressionModel.Expression2)expression, (ModelTypes.TypeInfo)targetType, OpCodes.Conv_R8);
                default:
                    // Double, Decimal and every other source code not matched above convert to
                    // nothing.
                    return null;
            }
        }
    }
}
