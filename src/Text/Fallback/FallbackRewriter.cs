/*
 * FallbackRewriter resolves its expression and wraps the resulting type in a by-reference proxy,
 * using the cached variant when useCache is set. Describe picks its prefix by the same flag, so
 * the text matches the kind of wrapper produced.
 */
namespace Text.Fallback {
    internal class FallbackRewriter : Typing.TypedNode {
        private Syntax.ExpressionNode expression;
        private readonly bool useCache;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ModelTypes.TypeInfo Resolve(MemberContexts.VisitContext context, bool silent = false)
        {
            // On a null inner type, state and the wrapping are left untouched and null is
            // returned.
            type = expression.Resolve(context, false);
            if (type != null)
            {
                state = ExpressionModel.EmitState.Type;
                type = (useCache ? CachedByRefTypeProxies.CachedByRefTypeProxy.GetOrCreateCachedByRef(context.GetCursor(), type) : ByRefTypeProxies.ByRefTypeProxy.GetOrCreateByRef(context.GetCursor(), type));
                return type;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string Describe() => (useCache ? Messages.StringTable.GetString(40572) : Messages.StringTable.GetString(121338)) + expression.Describe();

        /// <summary>
        /// The cast makes the visitor dispatch to its Expression2 overload instead of one for this
        /// class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object Accept(App.Visitors.NodeVisitor visitor)
            => visitor.Visit((ExpressionModel.Expression2)this);
    }
}
