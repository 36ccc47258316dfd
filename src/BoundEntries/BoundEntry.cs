/*
 * The node kind for an expression bound to a pending binding. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace BoundEntries
{
    public abstract class BoundEntry : global::Trees2.Expression2
    {
    }
}
