/*
 * The node kind for an explicit cast. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Casts
{
    public abstract class CastNode : global::Trees2.Expression2
    {
    }
}
