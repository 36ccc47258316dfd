/*
 * The numeric conversion a ConvertInstruction writes after its operand: named source_target by
 * IL stack type (I1 sbyte, U1 byte, I2 short, U2 ushort, CH char, I4 int, U4 uint, I8 long, U8
 * ulong, R4 float, R8 double), plus the result classes that operator binding records (ToChar,
 * ToBoolean, ToByte, ToInt16) and None. EmitConversion writes the unchecked conv opcode for the
 * target; a change of signedness at the same width needs no instruction, a widening to 64 bits
 * extends by the source's sign, and a float or double goes to ulong through conv.u8. In a checked
 * context (checked(e)) an integral target gets the overflow-checking conv.ovf opcode instead, its
 * .un form for an unsigned source.
 */
using System.Reflection.Emit;
using ILWriting;

namespace OpCodeRewriting
{
    public partial class ConvertInstruction
    {
        public enum ConversionKind
        {
            None,
            ToChar,
            ToBoolean,
            ToByte,
            ToInt16,
            I1_U1, I1_U2, I1_U4, I1_U8, I1_CH,
            U1_I1, U1_CH,
            I2_I1, I2_U1, I2_U2, I2_U4, I2_U8, I2_CH,
            U2_I1, U2_U1, U2_I2, U2_CH,
            I4_I1, I4_U1, I4_I2, I4_U2, I4_U4, I4_U8, I4_CH,
            U4_I1, U4_U1, U4_I2, U4_U2, U4_I4, U4_CH,
            I8_I1, I8_U1, I8_I2, I8_U2, I8_I4, I8_U4, I8_U8, I8_CH,
            U8_I1, U8_U1, U8_I2, U8_U2, U8_I4, U8_U4, U8_I8, U8_CH,
            CH_I1, CH_U1, CH_I2,
            R4_I1, R4_U1, R4_I2, R4_U2, R4_I4, R4_U4, R4_I8, R4_U8, R4_CH,
            R8_I1, R8_U1, R8_I2, R8_U2, R8_I4, R8_U4, R8_I8, R8_U8, R8_CH, R8_R4
        }

        internal static void EmitConversion(ILWriter writer, ConversionKind kind)
        {
            string name = kind.ToString();
            if (kind == ConversionKind.None || kind == ConversionKind.ToBoolean)
                return;
            if (kind == ConversionKind.ToChar)
            {
                writer.Emit(OpCodes.Conv_U2);
                return;
            }
            if (kind == ConversionKind.ToByte)
            {
                writer.Emit(OpCodes.Conv_U1);
                return;
            }
            if (kind == ConversionKind.ToInt16)
            {
                writer.Emit(OpCodes.Conv_I2);
                return;
            }
            string source = name.Substring(0, 2);
            if (writer.HasFlag(Flags.BitFlags.EmitFlag.Checked) && EmitCheckedConversion(writer, source, name.Substring(3)))
                return;
            switch (name.Substring(3))
            {
                case "I1":
                    writer.Emit(OpCodes.Conv_I1);
                    break;
                case "U1":
                    writer.Emit(OpCodes.Conv_U1);
                    break;
                case "I2":
                    writer.Emit(OpCodes.Conv_I2);
                    break;
                case "U2":
                case "CH":
                    writer.Emit(OpCodes.Conv_U2);
                    break;
                case "I4":
                    if (source != "U4")
                        writer.Emit(OpCodes.Conv_I4);
                    break;
                case "U4":
                    if (source != "I4")
                        writer.Emit(OpCodes.Conv_U4);
                    break;
                case "I8":
                    if (source != "U8")
                        writer.Emit(source == "U4" ? OpCodes.Conv_U8 : OpCodes.Conv_I8);
                    break;
                case "U8":
                    if (source != "I8")
                        writer.Emit(source == "U1" || source == "U2" || source == "U4" || source == "CH" || source == "R4" || source == "R8" ? OpCodes.Conv_U8 : OpCodes.Conv_I8);
                    break;
                case "R4":
                    writer.Emit(OpCodes.Conv_R4);
                    break;
            }
        }
    
        // The overflow-checking conversion to an integral target; false for a floating target.
        private static bool EmitCheckedConversion(ILWriter writer, string source, string target)
        {
            bool unsigned = source == "U1" || source == "U2" || source == "U4" || source == "U8" || source == "CH";
            switch (target)
            {
                case "I1": writer.Emit(unsigned ? OpCodes.Conv_Ovf_I1_Un : OpCodes.Conv_Ovf_I1); return true;
                case "U1": writer.Emit(unsigned ? OpCodes.Conv_Ovf_U1_Un : OpCodes.Conv_Ovf_U1); return true;
                case "I2": writer.Emit(unsigned ? OpCodes.Conv_Ovf_I2_Un : OpCodes.Conv_Ovf_I2); return true;
                case "U2":
                case "CH": writer.Emit(unsigned ? OpCodes.Conv_Ovf_U2_Un : OpCodes.Conv_Ovf_U2); return true;
                case "I4": writer.Emit(unsigned ? OpCodes.Conv_Ovf_I4_Un : OpCodes.Conv_Ovf_I4); return true;
                case "U4": writer.Emit(unsigned ? OpCodes.Conv_Ovf_U4_Un : OpCodes.Conv_Ovf_U4); return true;
                case "I8": writer.Emit(unsigned ? OpCodes.Conv_Ovf_I8_Un : OpCodes.Conv_Ovf_I8); return true;
                case "U8": writer.Emit(unsigned ? OpCodes.Conv_Ovf_U8_Un : OpCodes.Conv_Ovf_U8); return true;
                default: return false;
            }
        }
    }
}
