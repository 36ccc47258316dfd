/*
 * The node kind for a unary expression. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace UnaryExpressions
{
    public abstract class UnaryExpression : global::Trees2.Expression2
    {
    }
}
