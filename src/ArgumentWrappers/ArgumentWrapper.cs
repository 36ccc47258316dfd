/*
 * The reflection object of a type as a value (what typeof gives), for the expression trees and
 * calls that name the type they work on: a conversion's target, a constant's type, an object
 * creation's type.
 */
using Context;
using Descriptors2;
using Trees2;

namespace ArgumentWrappers
{
    public class ArgumentWrapper : Expression2
    {
        private readonly TypeInfo target;

        public ArgumentWrapper(TypeInfo target, SourceLocation location)
        {
            this.target = target;
            this.location = location;
        }
    }
}
