/*
 * The node kind for a call expression as the parser builds it from two expressions, the one
 * called and the one it is applied to. The visitor (App.Visitors.NodeVisitor) has a handler for
 * it; its binding is not written yet (no file of the first commit holds it).
 */
namespace CallExpressions
{
    public class CallExpression : global::Trees2.Expression2
    {
        private readonly Trees2.Expression2 target;
        private readonly Trees2.Expression2 argument;

        public CallExpression(Trees2.Expression2 target, Trees2.Expression2 argument)
        {
            this.target = target;
            this.argument = argument;
            if (target != null)
            {
                location = target.GetLocation();
            }
        }

        public Trees2.Expression2 GetTarget()
        {
            return target;
        }

        public Trees2.Expression2 GetArgument()
        {
            return argument;
        }
    }
}
