/*
 * The node kind for a parameter bound to its argument value. The visitor
 * (App.Visitors.NodeVisitor) has a handler for it; the files that build and bind it are not in
 * the build yet, so it declares no members of its own.
 */
namespace Parameters
{
    public abstract class ParameterBinding : global::Trees2.Expression2
    {
    }
}
