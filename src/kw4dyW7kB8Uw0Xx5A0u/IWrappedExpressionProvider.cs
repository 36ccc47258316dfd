/*
 * An expression that supplies its own wrapped form, so wrapping it again is not needed.
 */
using Trees2;

namespace kw4dyW7kB8Uw0Xx5A0u
{
    public interface IWrappedExpressionProvider
    {
        Expression2 QwSyOUIWLs();
    }
}
