/*
 * Emits the IL for one binary operator whose two operands must already be on the evaluation stack,
 * left below right. EmitBinaryOperation switches on the operator, sometimes emitting helper
 * instructions first, and always ends by emitting one final instruction. The private helpers read
 * the operand type's code to choose between checked, unsigned and floating-point variants. The
 * writer object also serves as the flag source for checked arithmetic, and any operator outside
 * the handled set raises a ConfigurationException.
 */
using System.Reflection.Emit;
using ILWriting;
using Configuration;
using Constants;
using ModelTypes;
using Emitting;
using Flags;
using Int32Literals;
using FieldTypeCode = FieldDescriptor.FieldTypeCode;

namespace ExpressionRewriting
{
    /// <summary>
    /// Expression node for binary operators
    /// </summary>
    public partial class BinaryExpression : ExpressionModel.Expression2, VisitableNodes.IVisitable
    {
        /// <summary>
        /// Emits the IL instructions for a binary operator
        /// </summary>
        /// <param name="writer">IL writer</param>
        /// <param name="op">Operator to emit</param>
        /// <param name="operandType">Type of the operands</param>
        /// <param name="rightOperand">Right operand expression</param>
        public static void EmitBinaryOperation(object writer, BinaryOperator op, object operandType, object rightOperand)
        {
            // The same writer object is cast to BitFlags in the arithmetic cases, so it must be
            // both an ILWriter and a BitFlags or the casts throw.
            var il = (ILWriter)writer;
            OpCode opCode;

            switch (op)
            {
                case BinaryOperator.Addition:
                    // Without the Checked flag, addition wraps silently; with it, an
                    // overflow-trapping form is chosen by operand type.
                    if (!((BitFlags)writer).HasFlag(BitFlags.EmitFlag.Checked))
                    {
                        opCode = OpCodes.Add;
                    }
                    else
                    {
                        // Int32 and Int64 get the signed overflow check, Single and Double keep
                        // plain add because the ovf forms are integer-only, and every other type
                        // code falls to the unsigned overflow check.
                        var code = ((TypeInfo)operandType).TypeCode();
                        if (code == FieldTypeCode.Int32 || code == FieldTypeCode.Int64)
                            opCode = OpCodes.Add_Ovf;
                        else if (IsFloatType(operandType))
                            opCode = OpCodes.Add;
                        else
                            opCode = OpCodes.Add_Ovf_Un;
                    }
                    break;

                case BinaryOperator.Subtraction:
                    if (!((BitFlags)writer).HasFlag(BitFlags.EmitFlag.Checked))
                    {
                        opCode = OpCodes.Sub;
                    }
                    else
                    {
                        // Same selection as addition: signed check for Int32 or Int64, plain sub
                        // for floats, unsigned check otherwise.
                        var code = ((TypeInfo)operandType).TypeCode();
                        if (code == FieldTypeCode.Int32 || code == FieldTypeCode.Int64)
                            opCode = OpCodes.Sub_Ovf;
                        else if (IsFloatType(operandType))
                            opCode = OpCodes.Sub;
                        else
                            opCode = OpCodes.Sub_Ovf_Un;
                    }
                    break;

                case BinaryOperator.Multiply:
                    if (!((BitFlags)writer).HasFlag(BitFlags.EmitFlag.Checked))
                    {
                        opCode = OpCodes.Mul;
                    }
                    else
                    {
                        // Same selection as addition, applied to multiplication.
                        var code = ((TypeInfo)operandType).TypeCode();
                        if (code == FieldTypeCode.Int32 || code == FieldTypeCode.Int64)
                            opCode = OpCodes.Mul_Ovf;
                        else if (IsFloatType(operandType))
                            opCode = OpCodes.Mul;
                        else
                            opCode = OpCodes.Mul_Ovf_Un;
                    }
                    break;

                case BinaryOperator.Division:
                    // Unsigned types use div.un, so a UInt32 holding 4294967295 divided by 2 gives
                    // 2147483647 instead of being treated as -1 / 2 = 0.
                    opCode = IsSimpleValue(operandType) ? OpCodes.Div_Un : OpCodes.Div;
                    break;

                case BinaryOperator.Modulus:
                    opCode = IsSimpleValue(operandType) ? OpCodes.Rem_Un : OpCodes.Rem;
                    break;

                case BinaryOperator.LeftShift:
                    // A shift count that is not a constant Int32 is masked on the stack so it
                    // stays inside the operand's bit width, for example a runtime count of 33 on
                    // an Int32 becomes 33 & 31 = 1. Constant counts are emitted unmasked.
                    if (!(rightOperand is Int32Constant))
                    {
                        il.EmitLoadInt32(GetShiftMask(operandType));
                        il.Emit(OpCodes.And);
                    }
                    opCode = OpCodes.Shl;
                    break;

                case BinaryOperator.RightShift:
                    if (!(rightOperand is Int32Constant))
                    {
                        il.EmitLoadInt32(GetShiftMask(operandType));
                        il.Emit(OpCodes.And);
                    }
                    // Unsigned types use shr.un, which fills with zeros, while the others use shr,
                    // which copies the sign bit.
                    opCode = IsSimpleValue(operandType) ? OpCodes.Shr_Un : OpCodes.Shr;
                    break;

                case BinaryOperator.BitwiseAnd:
                    opCode = OpCodes.And;
                    break;

                case BinaryOperator.BitwiseOr:
                    opCode = OpCodes.Or;
                    break;

                case BinaryOperator.ExclusiveOr:
                    opCode = OpCodes.Xor;
                    break;

                case BinaryOperator.Equality:
                    opCode = OpCodes.Ceq;
                    break;

                case BinaryOperator.Inequality:
                    // ceq pushes 1 when the operands are equal, and comparing that result with 0
                    // inverts it: for 5 != 5, ceq gives 1, then 1 == 0 gives 0.
                    il.Emit(OpCodes.Ceq);
                    il.EmitLoadInt32(0);
                    opCode = OpCodes.Ceq;
                    break;

                case BinaryOperator.LessThan:
                    opCode = IsSimpleValue(operandType) ? OpCodes.Clt_Un : OpCodes.Clt;
                    break;

                case BinaryOperator.GreaterThan:
                    opCode = IsSimpleValue(operandType) ? OpCodes.Cgt_Un : OpCodes.Cgt;
                    break;

                case BinaryOperator.LessThanOrEqual:
                    // a <= b is built as not (a > b). For floats, cgt.un also yields 1 when either
                    // side is NaN, so the final result is 0 and NaN <= x stays false.
                    if (IsSimpleValue(operandType) || IsFloatType(operandType))
                        il.Emit(OpCodes.Cgt_Un);
                    else
                        il.Emit(OpCodes.Cgt);
                    il.EmitLoadInt32(0);
                    opCode = OpCodes.Ceq;
                    break;

                case BinaryOperator.GreaterThanOrEqual:
                    // a >= b is built as not (a < b), using clt.un for unsigned and float operands
                    // so that a NaN operand also ends in 0.
                    if (IsSimpleValue(operandType) || IsFloatType(operandType))
                        il.Emit(OpCodes.Clt_Un);
                    else
                        il.Emit(OpCodes.Clt);
                    il.EmitLoadInt32(0);
                    opCode = OpCodes.Ceq;
                    break;

                default:
                    // Raised for any operator without a case above, with the operator's name as
                    // the message.
                    throw new ConfigurationException(op.ToString());
            }

            // Every non-throwing case sets opCode, which is emitted last, after any helper
            // instructions.
            il.Emit(opCode);
        }

        /// <summary>
        /// Gets the mask applied to the shift count
        /// </summary>
        private static int GetShiftMask(object operandType)
        {
            // Returns 31 for Int32 and UInt32 and 63 for every other type code, matching a 32-bit
            // or 64-bit shift width.
            if (((TypeInfo)operandType).TypeCode() != FieldTypeCode.Int32 && ((TypeInfo)operandType).TypeCode() != FieldTypeCode.UInt32)
            {
                return 63;
            }
            return 31;
        }

        /// <summary>
        /// Checks whether the operand type uses the unsigned instruction variants
        /// </summary>
        private static bool IsSimpleValue(object operandType)
        {
            // Byte, UInt16, Char, UInt32 and UInt64 count as unsigned by their code alone, and any
            // other code defers to the type's IsUnsigned check.
            switch (((TypeInfo)operandType).TypeCode())
            {
                case FieldTypeCode.Byte:
                case FieldTypeCode.UInt16:
                case FieldTypeCode.Char:
                case FieldTypeCode.UInt32:
                case FieldTypeCode.UInt64:
                    return true;
                default:
                    return ((TypeInfo)operandType).IsUnsigned();
            }
        }

        /// <summary>
        /// Checks whether the operand type is a floating-point type
        /// </summary>
        private static bool IsFloatType(object operandType)
        {
            // Only Single and Double count, so other codes such as Int64 return false.
            return ((TypeInfo)operandType).TypeCode() == FieldTypeCode.Single || ((TypeInfo)operandType).TypeCode() == FieldTypeCode.Double;
        }
    }
}
