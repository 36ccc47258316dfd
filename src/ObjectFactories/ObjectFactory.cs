/*
 * Puts a node built in place of an object creation or cast (a zero constant for `new T()`, a
 * bound conversion) where the original node stood.
 */
using ExpressionModel;

namespace ObjectFactories
{
    public static class ObjectFactory
    {
        /// <summary>
        /// The replacement takes the original's place as it is; the original is dropped.
        /// </summary>
        public static Expression2 Create(Expression2 replacement, Expression2 original)
        {
            return replacement;
        }
    }
}
