/*
 * The node kind for an invocation of a call target as the parser builds it: the target, the member
 * expression, the arguments (null where the parser recovered from missing ones) and the place it
 * was written. The visitor (App.Visitors.NodeVisitor) has a handler for it; its binding is not
 * written yet (no file of the first commit holds it).
 */
namespace Invocations
{
    public class InvocationNode : global::Trees2.Expression2
    {
        private readonly CallTargets.CallTarget target;
        private readonly Trees2.Expression2 member;
        private readonly Trees2.Expression2 arguments;

        public InvocationNode(CallTargets.CallTarget target, Trees2.Expression2 member, Trees2.Expression2 arguments, Context.SourceLocation location)
        {
            this.target = target;
            this.member = member;
            this.arguments = arguments;
            this.location = location;
        }

        public CallTargets.CallTarget GetTarget()
        {
            return target;
        }

        public Trees2.Expression2 GetMember()
        {
            return member;
        }

        public Trees2.Expression2 GetArguments()
        {
            return arguments;
        }
    }
}
