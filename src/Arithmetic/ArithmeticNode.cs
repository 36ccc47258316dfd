/*
 * The node kind for an arithmetic operation the parser builds apart from BinaryExpression. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Arithmetic
{
    public abstract class ArithmeticNode : global::Trees2.Expression2
    {
    }
}
