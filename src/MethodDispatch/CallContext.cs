/*
 * Holds the state of one call being dispatched: the target, the candidate methods, the binding
 * scope and a position. The constructor sets them once and they are only read afterwards.
 * ProxyInterceptor gets a new instance from Container.ResolveCall rather than changing an existing
 * one.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MethodDispatch {
    public class CallContext {
        private readonly Hosting.BindingScope scope;
        /// <summary>
        /// The caller's list reference is stored as given, so later changes to that list show
        /// through Methods.
        /// </summary>
        private readonly IList<ModelMethods.AttributeBuilderSource> methods;
        /// <summary>
        /// Passed back unchanged to ResolveCall through GetPosition each time the interceptor
        /// resolves the call again.
        /// </summary>
        private readonly int position;
        private readonly MemberContexts.VisitContext target;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CallContext(MemberContexts.VisitContext target, IList<ModelMethods.AttributeBuilderSource> methods,
                           Hosting.BindingScope scope, int position) {
            this.target = target;
            this.methods = methods;
            this.scope = scope;
            this.position = position;
        }
        public Hosting.BindingScope Container {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return scope; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public MemberContexts.VisitContext GetTarget() { return target; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetPosition() { return position; }
        
        public IList<ModelMethods.AttributeBuilderSource> Methods {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return methods; }
        }
    }
}
