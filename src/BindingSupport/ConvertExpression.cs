/*
 * A boxing or unboxing conversion: a value-type value going to a reference type (dynamic) is
 * emitted and boxed; any other value (an object, interface or ValueType reference going to a value
 * type or type parameter) is emitted and unboxed to the target with unbox.any.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace BindingSupport
{
    public class ConvertExpression : Expression2
    {
        private readonly Expression2 child;

        public ConvertExpression(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            if (child.Type.IsValueType() && !Type.IsValueType())
            {
                writer.Emit(OpCodes.Box, child.Type);
            }
            else
            {
                writer.Emit(OpCodes.Unbox_Any, Type);
            }
        }
    }
}
