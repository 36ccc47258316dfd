/*
 * The node kind for an expression boxed into a delegate. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Delegates
{
    public abstract class DelegateBox : global::Trees2.Expression2
    {
    }
}
