/*
 * A numeric conversion written as two opcodes in a row, such as an unsigned integer first turned
 * into a float (Conv_R_Un) and then narrowed to the target width.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace BindingSupport
{
    public class BinaryInstruction : Expression2
    {
        private readonly Expression2 child;
        private readonly OpCode first;
        private readonly OpCode second;

        public BinaryInstruction(Expression2 child, TypeInfo type, OpCode first, OpCode second)
        {
            this.child = child;
            this.first = first;
            this.second = second;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        /// <summary>
        /// The value, then the two opcodes.
        /// </summary>
        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            EmitConversion(writer);
        }

        public void EmitConversion(ILWriter writer)
        {
            writer.Emit(first);
            writer.Emit(second);
        }
    }
}
