/*
 * The node kind for a value given an explicit type. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace TypedValues
{
    public abstract class TypedValue : global::Trees2.Expression2
    {
    }
}
