/*
 * The value of an empty element initializer ("{ }" inside an object or collection initializer):
 * it carries only its location. The parser has already reported it; the initializer that holds it
 * replaces it by an operand of the member's type.
 */
using Context;

namespace EmptyInitializers
{
    public class ConstantSource : ExpressionModel.Expression2
    {
        public ConstantSource(SourceLocation location)
            : base(location)
        {
        }
    }
}
