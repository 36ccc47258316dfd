/*
 * The node kind for a member access. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace MemberAccess
{
    public abstract class MemberAccessNode : global::ExpressionModel.Expression2
    {
    }
}
