/*
 * The node kind for a reference by name. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace NameReferences
{
    public abstract class NameReference : global::Trees2.Expression2
    {
    }
}
