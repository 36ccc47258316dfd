/*
 * Constructor of the anonymous-body base: the host block whose body is rewritten, the type the
 * body must produce (TargetType) and the location of the expression.
 */
using ModelTypes;
using Hosting;

namespace Expressions.Compilation
{
    public abstract partial class ExpressionRewriter
    {
        /// <summary>
        /// The body of host is rewritten to produce targetType; the expression sits at location.
        /// </summary>
        protected ExpressionRewriter(EmitterHost host, TypeInfo targetType, Context.SourceLocation location)
        {
            Context = host;
            TargetType = targetType;
            Location = location;
        }

        /// <summary>
        /// No host yet: Context stays null until a subclass passes one through the constructor
        /// above.
        /// </summary>
        protected ExpressionRewriter()
        {
        }
    }
}
