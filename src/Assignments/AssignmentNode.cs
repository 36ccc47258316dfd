/*
 * The node kind for an assignment. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Assignments
{
    public abstract class AssignmentNode : global::ExpressionModel.Expression2
    {
    }
}
