/*
 * A reference conversion checked at run time (a class cast): the value is emitted and castclass
 * to the target type, which throws InvalidCastException for an object of another type. A value of
 * a type parameter is boxed first; a target type parameter takes unbox.any instead of castclass;
 * a boxed type-parameter value needs no castclass unless the cast is forced (to an interface).
 */
using System.Reflection.Emit;
using ModelTypes;
using ILWriting;
using ExpressionModel;

namespace ExactMatching
{
    public class ExactMatch : Expression2
    {
        private readonly Expression2 child;
        private readonly bool forced;

        public ExactMatch(Expression2 child, TypeInfo type) : this(child, type, false)
        {
        }

        public ExactMatch(Expression2 child, TypeInfo type, bool forced)
        {
            this.child = child;
            this.forced = forced;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            bool generic = child.Type.IsGenericParameter();
            if (generic)
            {
                writer.Emit(OpCodes.Box, child.Type);
            }
            if (Type.IsGenericParameter())
            {
                writer.Emit(OpCodes.Unbox_Any, Type);
                return;
            }
            if (generic && !forced)
            {
                return;
            }
            writer.Emit(OpCodes.Castclass, Type);
        }
    }
}
