/*
 * WrapperEmitter passes emission straight to its inner expression. A direct Visit reports an error
 * and yields null, while VisitWrapped turns the current type into a pointer to it and marks the
 * node as a value.
 */
namespace Emit.Wrapping {
    internal partial class WrapperEmitter : ExpressionModel.Expression2 {
        private readonly ExpressionModel.Expression2 inner;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet options) {
            ReportError(options);
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Emit(ILWriting.ILWriter writer) => inner.Emit(writer);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 VisitWrapped(Data.Options.OptionSet options) {
            // The pointer type built here is what ArrayElementEmitter later casts back to reach
            // the element type.
            type = PointerTypeProxies.PointerTypeProxy.GetOrCreatePointer(options.GetCursor(), type);
            state = ExpressionModel.EmitState.Value;
            return this;
        }
    }
}
