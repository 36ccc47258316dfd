/*
 * The node kind for a call written with its target expression. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace CallExpressions
{
    public abstract class CallExpression : global::Trees2.Expression2
    {
    }
}
