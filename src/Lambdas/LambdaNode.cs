/*
 * The node kind for a lambda. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Lambdas
{
    public abstract class LambdaNode : global::ExpressionModel.Expression2
    {
    }
}
