/*
 * Gives an expression another type without emitting any conversion: the value is emitted as it is
 * and only the static type changes, as for a reference conversion or an integer widening that
 * needs no opcode.
 */
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace Bindings
{
    public class BindingFactory : Expression2
    {
        private readonly Expression2 child;

        private BindingFactory(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
        }

        /// <summary>
        /// Both arguments are typed object and cast here, as the conversion builders pass them.
        /// </summary>
        public static Expression2 Create(object expression, object targetType)
        {
            return new BindingFactory((Expression2)expression, (TypeInfo)targetType);
        }
    }
}
