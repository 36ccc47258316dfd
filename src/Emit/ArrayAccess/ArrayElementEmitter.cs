/*
 * ArrayElementEmitter emits the inner array reference, then index 0, then ldelema, leaving the
 * address of the first element on the stack.
 */
namespace Emit.ArrayAccess {
    internal class ArrayElementEmitter : Emit.Wrapping.WrapperEmitter {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArrayElementEmitter(ExpressionModel.Expression2 inner, ModelTypes.TypeInfo elementType, Context.SourceLocation origin) : base(inner, elementType, origin)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Emit(ILWriting.ILWriter writer) {
            base.Emit(writer);
            writer.EmitInt(0);
            // The cast holds only once type has become a PointerTypeProxy, as VisitWrapped makes
            // it; Inner gives the element type for ldelema.
            writer.Emit(System.Reflection.Emit.OpCodes.Ldelema, ((PointerTypeProxies.PointerTypeProxy)type).Inner());
        }
    }
}
