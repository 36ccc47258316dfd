/*
 * The node kind for a call site with its binding. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace CallSites
{
    public abstract class CallSite : global::Trees2.Expression2
    {
    }
}
