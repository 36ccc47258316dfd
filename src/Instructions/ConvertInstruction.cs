/*
 * A numeric conversion done by one conversion opcode, such as Conv_I8 from char to long: the value
 * is emitted and the opcode follows.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace Instructions
{
    public class ConvertInstruction : Expression2
    {
        private readonly Expression2 child;
        private readonly OpCode opcode;

        public ConvertInstruction(Expression2 child, TypeInfo type, OpCode opcode)
        {
            this.child = child;
            this.opcode = opcode;
            Type = type;
            location = child.GetLocation();
        }

        /// <summary>
        /// The type the value is converted to.
        /// </summary>
        public TypeInfo GetTargetType()
        {
            return Type;
        }

        /// <summary>
        /// The operand is already resolved when the conversion is built.
        /// </summary>
        protected override Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            return this;
        }

        /// <summary>
        /// The value, then the opcode.
        /// </summary>
        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            EmitConversion(writer);
        }

        public void EmitConversion(ILWriter writer)
        {
            writer.Emit(opcode);
        }
    }
}
