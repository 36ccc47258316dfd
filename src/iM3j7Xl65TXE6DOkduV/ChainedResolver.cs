/*
 * The default value of a type, default(T): the type expression is resolved and the result is the
 * zero value of that type.
 */
using Context;
using Trees2;

namespace iM3j7Xl65TXE6DOkduV
{
    public class ChainedResolver : Expression2
    {
        private readonly Expression2 typeExpression;

        public ChainedResolver(Expression2 typeExpression, SourceLocation location)
        {
            this.typeExpression = typeExpression;
            this.location = location;
        }
    }
}
