/*
 * The node kind for a unary operator node. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace UnaryNodes
{
    public abstract class UnaryNode : global::Trees2.Expression2
    {
    }
}
