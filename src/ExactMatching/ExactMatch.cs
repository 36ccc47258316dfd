/*
 * An implicit reference conversion that the runtime needs no check for: the value is emitted as it
 * is and takes the target type. For an interface target it is marked so that emission knows the
 * object is used through the interface.
 */
using Descriptors2;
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
        }
    }
}
