/*
 * The node kind for a tuple. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Tuples
{
    public abstract class TupleNode : global::ExpressionModel.Expression2
    {
    }
}
