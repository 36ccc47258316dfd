/*
 * An expression that supplies its own wrapped form, so wrapping it again is not needed.
 */
using ExpressionModel;

namespace WrappedExpressionProviders
{
    public interface IWrappedExpressionProvider
    {
        Expression2 QwSyOUIWLs();
    }
}
