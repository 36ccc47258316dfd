/*
 * The node kind for an expression the parser wraps where a handler is expected (the expression,
 * or null when the value was neither a handler nor an expression). The visitor
 * (App.Visitors.NodeVisitor) has a handler for it; its binding is not written yet (no file of the
 * first commit holds it).
 */
namespace Delegates
{
    public class DelegateBox : global::Trees2.Expression2
    {
        private readonly Trees2.Expression2 expression;

        public DelegateBox(Trees2.Expression2 expression)
        {
            this.expression = expression;
            if (expression != null)
            {
                location = expression.GetLocation();
            }
        }

        public Trees2.Expression2 GetExpression()
        {
            return expression;
        }
    }
}
