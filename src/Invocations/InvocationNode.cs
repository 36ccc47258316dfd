/*
 * The node kind for an invocation of a call target. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Invocations
{
    public abstract class InvocationNode : global::Trees2.Expression2
    {
    }
}
