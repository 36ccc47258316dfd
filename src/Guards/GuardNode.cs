/*
 * The node kind for a guard. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Guards
{
    public abstract class GuardNode : global::ExpressionModel.Expression2
    {
    }
}
