/*
 * A literal that stands for a whole collection of values, such as an empty collection literal. It
 * can become an empty list, and its constant form can become an enum value.
 */
using ExpressionModel;

namespace ArraySymbols
{
    public abstract class ArraySymbol : Expression2
    {
        /// <summary>
        /// Whether the literal holds no elements.
        /// </summary>
        public abstract bool IsEmpty();
    }
}
