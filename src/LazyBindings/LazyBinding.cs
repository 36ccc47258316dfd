/*
 * Binds a TNode lazily from a LazySymbol's resolved type and an access description, rebuilding
 * that access with type arguments from an optional factory. Get tries silently and caches the
 * node. ReportFailure retries with error reporting and emits a code 656 diagnostic when binding
 * still fails.
 */
using System;
using System.Runtime.CompilerServices;
using SIL = ModuleCompilation;
using WellKnownTypeLookups;

namespace LazyBindings
{
    internal class LazyBinding<TNode> where TNode : ModelMembers.ArrayNode
    {
        private readonly SIL::EmitContext context;
        private TNode node;
        private ModelTypes.TypeInfo target;
        private readonly LazySymbol symbol;
        private MemberFilters.FieldAccess access;
        private readonly Func<ModelTypes.TypeInfo[]> typeArgumentsFactory;

        /// <summary>
        /// The member that access describes, looked up on a type already known.
        /// </summary>
        public LazyBinding(SIL::EmitContext context, ModelTypes.TypeInfo type, MemberFilters.FieldAccess access)
        {
            this.context = context;
            this.target = type;
            this.access = access;
        }

        /// <summary>
        /// The member that access describes, looked up on the type symbol stands for once it is
        /// resolved; typeArguments, when given, supplies the parameter types (or the field type)
        /// at that time.
        /// </summary>
        public LazyBinding(SIL::EmitContext context, LazySymbol symbol, MemberFilters.FieldAccess access, Func<ModelTypes.TypeInfo[]> typeArguments)
        {
            this.context = context;
            this.symbol = symbol;
            this.access = access;
            this.typeArgumentsFactory = typeArguments;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TNode Get()
        {
            if (this.node != null)
                return this.node;
            // A symbol whose TryResolve failed is never retried, so every later Get returns null.
            if (target == null)
                if (!symbol.TryResolve())
                    return null;
                else
                    target = symbol.GetTarget();
            if (typeArgumentsFactory != null)
            {
                ModelTypes.TypeInfo[] typeArguments = typeArgumentsFactory.Invoke();
                // A Field-kind access gets only the first type argument and a null handle. Other
                // kinds get a MethodSignature built from all type arguments and keep MemberType.
                if (access.Kinds == MemberKinds.TypeKind.Field)
                    this.access = new MemberFilters.FieldAccess(access.Name, this.access.Arity, this.access.Kinds, (ParameterLists.ContextHandle)null,
                        typeArguments[0]);
                else
                    this.access = new MemberFilters.FieldAccess(access.Name, this.access.Arity, this.access.Kinds,
                        Signatures.MethodSignature.CreateFromTypes(typeArguments), this.access.MemberType);
            }

            // Binding uses mode 2; the as cast yields null when the result is not a TNode.
            this.node = MemberTables.BindingContext.FindMember(this.target, this.access, (Bindings.BindingMode)2) as TNode;
                if (this.node == null)
                    return null;
                // IsUsableFrom must accept the context, otherwise the caller gets null.
                if (!this.node.IsUsableFrom(context))
                {
                    this.node = null;
                    return null;
                }
                return this.node;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TNode ReportFailure(Context.SourceLocation location)
        {
            if (Get() != null)
                return node;
            // GetOrResolveTarget reports its own lookup errors; a still-missing type ends here
            // without a second report.
            if (target == null && symbol.GetOrResolveTarget() == null)
                return null;
            if (this.typeArgumentsFactory != null)
                access = new MemberFilters.FieldAccess(access.Name, access.Arity, access.Kinds,
                    Signatures.MethodSignature.CreateFromTypes(this.typeArgumentsFactory.Invoke()), access.MemberType);
            String signature = null;
            // The signature text stays null when the access carries no Signature.
            if (this.access.Signature != null)
                signature = this.access.Signature.Ve74bLaDPPq();
            context.FindModule().O2unWMou62().V744BhMujCt(656, location, Messages.StringTable.XXj41KveaYT(200630), new string[] { target.GetDiagnosticText(),
                access.Name, signature });
            return null;
        }

        /// <summary>
        /// ResolveAll matches Func&lt;TypeInfo[]&gt;, and its array keeps the order of items.
        /// </summary>
        private sealed class ArrayResolver
        {
            public LazySymbol[] items;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal ModelTypes.TypeInfo[] ResolveAll()
            {
                ModelTypes.TypeInfo[] result = new ModelTypes.TypeInfo[items.Length];
                for (int index = 0; index < result.Length; index++)
                {
                    LazySymbol item = items[index];
                    // The first item that fails to resolve makes the whole result null, discarding
                    // the entries already filled.
                    if (!item.TryResolve())
                        return null;
                    result[index] = item.GetTarget();
                }
                return result;
            }
        }
    }
}
