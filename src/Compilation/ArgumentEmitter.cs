/*
 * The reflection object of a method as a value, for expression trees that name the method they
 * call: it loads the method token and turns it into the method's MethodInfo.
 */
using Context;
using Metadata2;
using Trees2;

namespace Compilation
{
    public class ArgumentEmitter : Expression2
    {
        private readonly AttributeBuilderSource method;

        public ArgumentEmitter(AttributeBuilderSource method, SourceLocation location)
        {
            this.method = method;
            this.location = location;
        }
    }
}
