/*
 * The node kind for an argument of a call. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace ArgumentNodes
{
    public abstract class ArgumentNode : global::Trees2.Expression2
    {
    }
}
