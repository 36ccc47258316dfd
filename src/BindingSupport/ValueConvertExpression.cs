/*
 * A boxing conversion of a constant value: the constant keeps its value and is boxed to the target
 * type, so it can still be folded where a constant object is allowed. The constant is emitted and
 * boxed when its own type is a value type.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;
using ExpressionModel;

namespace BindingSupport
{
    public class ValueConvertExpression : Expression2
    {
        private readonly ValueNode child;

        public ValueConvertExpression(ValueNode child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            if (child.Type.IsValueType())
            {
                writer.Emit(OpCodes.Box, child.Type);
            }
        }
    }
}
