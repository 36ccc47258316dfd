/*
 * The node kind for the target of an invocation as the parser builds it: the expression called.
 * The visitor (App.Visitors.NodeVisitor) has a handler for it; its binding is not written yet (no
 * file of the first commit holds it).
 */
namespace CallTargets
{
    public class CallTarget : global::Trees2.Expression2
    {
        private readonly Trees2.Expression2 target;

        public CallTarget(Trees2.Expression2 target)
        {
            this.target = target;
            if (target != null)
            {
                location = target.GetLocation();
            }
        }

        public Trees2.Expression2 GetTarget()
        {
            return target;
        }
    }
}
