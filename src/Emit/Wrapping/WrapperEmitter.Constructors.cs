/*
 * Constructor of the fixed-buffer pointer: the expression whose address is taken, and the element
 * type that resolving turns into a pointer to it.
 */
namespace Emit.Wrapping {
    internal partial class WrapperEmitter {
        public WrapperEmitter(ExpressionModel.Expression2 inner, ModelTypes.TypeInfo elementType, Context.SourceLocation origin) {
            this.inner = inner;
            type = elementType;
            location = origin;
        }
    }
}
