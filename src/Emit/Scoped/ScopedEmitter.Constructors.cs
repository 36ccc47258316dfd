/*
 * Constructor of the array index cast: an index of type uint, long or ulong, converted to the
 * native int an array element instruction takes (the type given is int).
 */
namespace Emit.Scoped {
    internal partial class ScopedEmitter {
        public ScopedEmitter(ExpressionModel.Expression2 expr, ModelTypes.TypeInfo returnType) : base(expr, returnType) {
            state = ExpressionModel.EmitState.Value;
        }
    }
}
