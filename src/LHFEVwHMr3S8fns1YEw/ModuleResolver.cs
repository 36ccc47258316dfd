/*
 * The null value of a pointer type: a zero that takes the pointer type it is converted to.
 */
using Context;
using Descriptors2;
using Trees2;

namespace LHFEVwHMr3S8fns1YEw
{
    public class ModuleResolver : Expression2
    {
        public ModuleResolver(TypeInfo type, SourceLocation location)
        {
            Type = type;
            this.location = location;
        }
    }
}
