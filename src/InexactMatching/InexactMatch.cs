/*
 * A reference conversion that the runtime must check: the value is emitted and then cast to the
 * target type, which throws when the object is not of that type.
 */
using Descriptors2;
using Trees2;

namespace InexactMatching
{
    public class InexactMatch : Expression2
    {
        private readonly Expression2 child;

        public InexactMatch(Expression2 child, TypeInfo type)
        {
            this.child = child;
            Type = type;
            location = child.GetLocation();
        }
    }
}
