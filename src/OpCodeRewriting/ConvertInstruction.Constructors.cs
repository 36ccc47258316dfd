/*
 * The constructor of ConvertInstruction: the operand, the converted type and the conversion
 * written after the operand. The node is already resolved to a value.
 */
using ModelTypes;
using ExpressionModel;

namespace OpCodeRewriting
{
    public partial class ConvertInstruction
    {
        public ConvertInstruction(Expression2 operand, TypeInfo type, ConversionKind kind) : base(operand, type)
        {
            this.kind = kind;
            NODyITWjuS = EmitState.Value;
        }
    }
}
