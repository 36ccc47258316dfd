/*
 * Constructor of the delegate invocation: the delegate value called, its arguments (null when
 * there are none), whether it is read through a null-conditional receiver, and the location.
 */
namespace DelegateInvocations
{
    internal partial class ScopeRewriter
    {
        public ScopeRewriter(ExpressionModel.Expression2 target, Compilation.NodeList arguments, bool isWrapped, Context.SourceLocation location)
        {
            this.target = target;
            this.arguments = arguments;
            this.isWrapped = isWrapped;
            this.location = location;
        }
    }
}
