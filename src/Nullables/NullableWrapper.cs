/*
 * Wraps a value of an underlying type into the nullable type that has it, as the implicit
 * conversion from T to T? does: the result always has a value. The value is emitted and passed to
 * the nullable type's constructor.
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace Nullables
{
    public class NullableWrapper : Expression2
    {
        private readonly Expression2 child;

        private NullableWrapper(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            writer.RoPW0xsPgn(OpCodes.Newobj, ReflectionHelpers.BindingHelpers.CastToExpression(Type));
        }

        /// <summary>
        /// The target type is typed object and cast here, as the conversion builders pass it.
        /// </summary>
        public static Expression2 Create(Expression2 value, object targetType)
        {
            return new NullableWrapper(value, (TypeInfo)targetType);
        }
    }
}
