/*
 * The node kind for the target of an invocation. The visitor (App.Visitors.NodeVisitor) has a
 * handler for it; the files that build and bind it are not in the build yet, so it declares no
 * members of its own.
 */
namespace CallTargets
{
    public abstract class CallTarget : global::Trees2.Expression2
    {
    }
}
