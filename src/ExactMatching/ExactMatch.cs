/*
 * An implicit reference conversion that the runtime needs no check for: the value is emitted as it
 * is and takes the target type. For an interface target it is marked so that emission knows the
 * object is used through the interface; a type-parameter value is boxed (a no-op for a reference
 * type argument) so that it is an object reference.
 */
using System.Reflection.Emit;
using Descriptors2;
using DQt3pIdq8jZQtE08W4t;
using Trees2;

namespace ExactMatching
{
    public class ExactMatch : Expression2
    {
        private readonly Expression2 child;
        private readonly bool toInterface;

        public ExactMatch(Expression2 child, TypeInfo type) : this(child, type, false)
        {
        }

        public ExactMatch(Expression2 child, TypeInfo type, bool toInterface)
        {
            this.child = child;
            this.toInterface = toInterface;
            Type = type;
            location = child.GetLocation();
            State = EmitState.Value;
        }

        public override void Emit(ILWriter writer)
        {
            child.Emit(writer);
            if (toInterface || child.Type.IsGenericParameter())
            {
                writer.Emit(OpCodes.Box, child.Type);
            }
        }
    }
}
