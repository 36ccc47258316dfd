/*
 * Binds a member-group expression to a callable target type. The target is unwrapped to a callable
 * type if needed. Its parameters are then either checked against the known owner signature or
 * turned into a new signature. From that an ExpressionEmitter is built and accepted to give the
 * bound expression. ResolveInternal is the main path and stores each outcome that is neither
 * deferred nor lifted in a per-type cache. HasBinding and ResolveCachedSymbol run the same steps
 * speculatively with a different diagnostic listener swapped in, and swap the previous listener
 * back afterwards.
 */
using System;
using System.Runtime.CompilerServices;

namespace Binding
{
    public partial class MemberBinder : ExpressionModel.Expression2
    {
        /// <summary>
        /// Keyed by the type passed to ResolveInternal; a failed bind is stored as
        /// Constants.OperandBase.Terminal, and ResolveCachedSymbol returns null for any cached
        /// entry that is not an ExpressionRewriter.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<ModelTypes.TypeInfo, ExpressionModel.Expression2> cache;
        /// <summary>
        /// Supplies the owner signature through GetOwnerType; CreateEmitter specializes it in
        /// deferred mode and rebinds it when it requires a target, and RemapHost clones it for
        /// copies.
        /// </summary>
        public Hosting.EmitterHost Host;
        /// <summary>
        /// Optional listener swapped in during speculative resolution; when null, HasBinding falls
        /// back to a NullListener and ResolveCachedSymbol leaves the current listener in place.
        /// </summary>
        private Reporting.DiagnosticListener scope;

        /// <summary>
        /// Also serves as GetDisplayText, so it is the name shown in every error this binder
        /// reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
        public override string GetKindName()
        {
            return Messages.StringTable.Get(4084);
        }

        /// <summary>
        /// True once the host's signature differs from MethodSignature.Unset; while unset,
        /// CheckArgumentTypes skips type comparison and CollectParameters builds the signature from
        /// the target instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
        public virtual bool HasResolvedOwner()
        {
            return GetOwnerType() != Signatures.MethodSignature.Unset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
        public override bool IsReadable()
        {
            return true;
        }

        /// <summary>
        /// Read from Host on every call, so assigning a different Host changes the owner signature
        /// seen by every check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
        public Signatures.MethodSignature GetOwnerType()
        {
            return Host.GetSignature();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
        public Reporting.DiagnosticListener GetScope()
        {
            return scope;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
        public void SetScope(Reporting.DiagnosticListener value)
        {
            scope = value;
        }

        /// <summary>
        /// Tests whether resolution to the given type would succeed, with argument matching
        /// switched off and the speculative flag set; the using blocks undo both on exit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasBinding(Data.Options.OptionSet options, ModelTypes.TypeInfo type)
        {
            using (Data.Options.OptionSet.FlagScope matching = options.With(Data.Options.OptionSet.OptionFlags.MatchArguments, false))
            using (options.Set(Data.Options.OptionSet.OptionFlags.Speculative))
            {
                // Diagnostics from the trial resolution go to the scope listener or a
                // NullListener, and the previous listener is put back before returning.
                Reporting.DiagnosticListener previous = options.GetSiblingCursor().SwapListener(GetScope() ?? new Reporting.Silent.NullListener());
                bool found = ResolveInternal(options, type) != null;
                options.GetSiblingCursor().SwapListener(previous);
                return found;
            }
        }

        /// <summary>
        /// Returns a callable type unchanged, or the first type argument of a wrapped type when
        /// that argument is callable; otherwise reports one of two errors (not wrapped, or wrapped
        /// around a non-callable) and returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ModelTypes.TypeInfo UnwrapCallable(Data.Options.OptionSet options, ModelTypes.TypeInfo type)
        {
            if (type.IsCallable())
                return type;

            if (!type.IsWrapped())
            {
                options.GetSiblingCursor().ReportError(1660, Location, Messages.StringTable.Get(4262), GetDisplayText(), type.GetName());
                return null;
            }

            type = type.GetTypeArguments()[0];
            if (!type.IsCallable())
            {
                options.GetSiblingCursor().ReportError(835, Location, Messages.StringTable.Get(4120), GetDisplayText(), type.GetName());
                return null;
            }

            return type;
        }

        /// <summary>
        /// Checks quietly when options are deferred; outside deferred mode a failure adds one
        /// summary error after the per-parameter errors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool ValidateArguments(Data.Options.OptionSet options, Cursors.FieldCursor cursor, ModelTypes.TypeInfo type, ParameterLists.ContextHandle handle)
        {
            if (CheckArgumentTypes(options, cursor, type, handle, options.IsDeferred()))
                return true;

            if (!options.IsDeferred())
            {
                options.GetSiblingCursor().ReportError(1661, Location, Messages.StringTable.Get(4360), GetDisplayText(), type.GetName());
            }

            return false;
        }

        /// <summary>
        /// Compares owner signature and target first by parameter count, then per position by
        /// binding kind and, when the owner is resolved, by exact type. Quiet mode returns false at
        /// the first mismatch without reporting; otherwise every mismatching position is reported
        /// before returning false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool CheckArgumentTypes(Data.Options.OptionSet options, Cursors.FieldCursor cursor, ModelTypes.TypeInfo type, ParameterLists.ContextHandle handle, bool quiet)
        {
            // A count mismatch ends the check at once, since the loop below reads both parameter
            // lists at the same index.
            if (GetOwnerType().GetParameterCount() != handle.GetParameterCount())
            {
                if (!quiet)
                {
                    options.GetSiblingCursor().ReportError(1593, Location, Messages.StringTable.Get(4522), type.GetName(), GetOwnerType().GetParameterCount().ToString());
                }
                return false;
            }

            bool ownerUnresolved = !HasResolvedOwner();
            bool failed = false;
            for (int index = 0; index < GetOwnerType().GetParameterCount(); index++)
            {
                ParameterDeclarations.Argument.BindingKind kind = handle.GetParameters()[index].GetBindingKind();
                // A target parameter of kind PARAMS matches any owner kind. If the target kind is
                // non-default, error 1676 names the target's kind; if it is the default, error
                // 1677 names the owner's kind. Positions in messages are one-based, so index 0
                // prints as 1.
                if (GetOwnerType().GetParameters()[index].GetBindingKind() != kind && kind != ParameterDeclarations.Argument.BindingKind.PARAMS)
                {
                    if (quiet)
                        return false;

                    if (kind != default(ParameterDeclarations.Argument.BindingKind))
                    {
                        options.GetSiblingCursor().ReportError(1676, GetOwnerType()[index].GetLocation(), Messages.StringTable.Get(4740), (index + 1).ToString(), ParameterDeclarations.Argument.Describe(kind));
                    }
                    else
                    {
                        options.GetSiblingCursor().ReportError(1677, GetOwnerType()[index].GetLocation(), Messages.StringTable.Get(4614), (index + 1).ToString(), ParameterDeclarations.Argument.Describe(GetOwnerType()[index].GetBindingKind()));
                    }
                    failed = true;
                }

                // Without a resolved owner only binding kinds are compared.
                if (ownerUnresolved)
                    continue;

                ModelTypes.TypeInfo parameterType = handle.GetParameterTypes()[index];
                // ResolveCachedSymbol passes a cursor and ResolveInternal passes null; the
                // comparison uses the mapped type, while the error below prints the unmapped
                // target type.
                if (cursor != null)
                    parameterType = cursor.MapType(options, parameterType);

                // Types must be equal under ArrayEquality.TypesEqual.
                if (!StructuralComparers.ArrayEquality.TypesEqual(parameterType, GetOwnerType().GetParameterTypes()[index]))
                {
                    if (quiet)
                        return false;

                    options.GetSiblingCursor().ReportErrors(1678, GetOwnerType()[index].GetLocation(), Messages.StringTable.Get(4854), new string[]
                    {
                        (index + 1).ToString(),
                        GetOwnerType().GetParameterTypes()[index].GetName(),
                        handle.GetParameterTypes()[index].GetName()
                    });
                    failed = true;
                }
            }

            return !failed;
        }

        /// <summary>
        /// Reports nothing and needs no options; returns false for an unresolved owner, a count
        /// mismatch, or a target that is neither callable nor a wrapper of a callable one. Here
        /// unwrapping uses TypeHelpers.GetChildren rather than type arguments. cursor must be
        /// non-null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SignaturesMatch(Cursors.FieldCursor cursor, ModelTypes.TypeInfo type)
        {
            if (!HasResolvedOwner())
                return false;

            if (!type.IsCallable())
            {
                if (!type.IsWrapped())
                    return false;

                type = TypeAnalysis.TypeHelpers.GetChildren(type)[0];
                if (!type.IsCallable())
                    return false;
            }

            ParameterLists.ContextHandle handle = Generated.Proxies.SecuredProxyType.GetMemberOwner(type);
            if (handle.GetParameterCount() != GetOwnerType().GetParameterCount())
                return false;

            ModelTypes.TypeInfo[] expected = GetOwnerType().GetParameterTypes();
            ModelTypes.TypeInfo[] actual = handle.GetParameterTypes();
            for (int index = 0; index < GetOwnerType().GetParameterCount(); index++)
            {
                // A nonzero Compare result accepts the pair outright; when Compare returns zero
                // the two TypeInfo references must be identical or the match fails.
                if (cursor.Compare(expected[index], actual[index]) != 0)
                    continue;

                if (expected[index] != actual[index])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the cache first; on a miss it builds and rewrites an emitter speculatively with
        /// argument matching on, but never writes the result back to the cache.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelTypes.TypeInfo ResolveCachedSymbol(Data.Options.OptionSet options, Cursors.FieldCursor cursor, ModelTypes.TypeInfo type)
        {
            ExpressionModel.Expression2 cached;
            Expressions.Compilation.ExpressionRewriter rewriter;
            if (cache.TryGetValue(type, out cached))
            {
                rewriter = cached as Expressions.Compilation.ExpressionRewriter;
                if (rewriter == null)
                    return null;

                return rewriter.TargetType;
            }

            System.Collections.Generic.HashSet<BindingNodes.BindingNode> bindings = null;
            // Both flags are set for this block only and cleared when it exits.
            using (options.Set(Data.Options.OptionSet.OptionFlags.Speculative | Data.Options.OptionSet.OptionFlags.MatchArguments))
            {
                Reporting.DiagnosticListener previous = null;
                // The listener is only swapped when a scope is set; otherwise diagnostics reach
                // the current listener.
                if (GetScope() != null)
                {
                    previous = options.GetSiblingCursor().SwapListener(GetScope());
                }

                // With a null targetType, CreateEmitter skips its reference-type check and hands
                // TypeDescriptor.Septenary to CreateResult.
                CodeEmit.ExpressionEmitter emitter = CreateEmitter(options, cursor, null, type, ref bindings);
                if (emitter != null)
                    rewriter = emitter.Rewrite(options, emitter);
                else
                    rewriter = null;

                if (GetScope() != null)
                {
                    options.GetSiblingCursor().SwapListener(previous);
                }

                // bindings is only filled when CreateEmitter specialized the host in deferred
                // mode; the collected nodes are handed to the emitter context's owner.
                if (bindings != null)
                {
                    emitter.GetContext().GetOwner().AddBindings(bindings);
                }
            }

            if (rewriter != null)
                return rewriter.TargetType;

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsOpenGeneric()
        {
            return false;
        }

        /// <summary>
        /// After the cache lookup and Septenary check, it unwraps the target, builds an emitter
        /// aimed at the callable's return type, then takes one of three branches: lifted with
        /// LiftedCall already set, lifted without it, or direct.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExpressionModel.Expression2 ResolveInternal(Data.Options.OptionSet options, ModelTypes.TypeInfo type)
        {
            ExpressionModel.Expression2 result;
            if (cache.TryGetValue(type, out result))
                return result;

            // Septenary returns null before any unwrapping, so it never produces diagnostics here.
            if (type == Descriptors.TypeDescriptor.Septenary)
                return null;

            ModelTypes.TypeInfo callable = UnwrapCallable(options, type);
            if (callable == null)
                return null;

            // The return type becomes the emitter's target, which CreateEmitter checks when the
            // host requires a target.
            ModelTypes.TypeInfo returnType = Generated.Proxies.SecuredProxyType.InvokeNamedMember(callable).GetReturnType();
            System.Collections.Generic.HashSet<BindingNodes.BindingNode> bindings = null;
            CodeEmit.ExpressionEmitter emitter = CreateEmitter(options, null, returnType, callable, ref bindings);
            if (emitter == null)
                return null;

            // UnwrapCallable returns a callable input as is, so a different object means a wrapper
            // was unwrapped.
            bool lifted = callable != type;
            try
            {
                if (lifted)
                {
                    // With LiftedCall already set, the emitter is rewritten against options.Node
                    // and any non-null result is wrapped in CachedMemberBinder.
                    if (options.HasAll(Data.Options.OptionSet.OptionFlags.LiftedCall))
                    {
                        result = emitter.Rewrite(options, options.Node);
                        if (result != null)
                        {
                            result = new MemberBinder.CachedMemberBinder(result);
                        }
                    }
                    else
                    {
                        // The error count is taken before the host-target message and the Accept
                        // call. If Accept returns non-null and the count is unchanged, the result
                        // is replaced by ResolveFallbackWith, which in the base class reports a
                        // message and yields null.
                        int errorCount = options.GetSiblingCursor().GetErrorCount();
                        if (Host.RequiresTarget())
                        {
                            options.GetSiblingCursor().ReportMessage(1989, Location, Messages.StringTable.Get(4980));
                        }

                        // LiftedCall is set only for the duration of Accept.
                        using (options.Set(Data.Options.OptionSet.OptionFlags.LiftedCall))
                        {
                            result = emitter.Accept(options);
                        }

                        if (result != null && errorCount == options.GetSiblingCursor().GetErrorCount())
                        {
                            result = ResolveFallbackWith(options, callable);
                        }
                    }
                }
                else
                {
                    result = emitter.Accept(options);
                    // When the body reduces to a method group (the emitter's node), a deferred StaticFieldHoister bind is
                    // tried with a CountingListener swapped in. Its result replaces the accepted
                    // one only if it is non-null and no diagnostic was counted.
                    if (emitter.GetNode() != null)
                    {
                        Reporting.Counting.CountingListener counter = new Reporting.Counting.CountingListener();
                        Reporting.DiagnosticListener previous = options.GetSiblingCursor().SwapListener(counter);
                        Lowering.StaticFieldHoister hoister = new Lowering.StaticFieldHoister(callable, emitter.GetNode(), Location);
                        hoister.IsDeferred = true;
                        ExpressionModel.Expression2 hoisted = hoister.Bind(options);
                        options.GetSiblingCursor().SwapListener(previous);
                        if (hoisted != null && counter.GetCount() == 0)
                        {
                            result = hoisted;
                        }
                    }
                }
            }
            catch (MessageExceptions.MultiMessageException)
            {
                // MultiMessageException and ValidationException propagate unchanged; any other
                // exception is wrapped in a ConfigurationException carrying this node's Location.
                throw;
            }
            catch (Validation.ValidationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Configuration.ConfigurationException(ex, Location);
            }
            finally
            {
                // Runs on every exit, including thrown exceptions, so bindings gathered by a
                // specialized host reach the owner either way.
                if (bindings != null)
                {
                    emitter.GetContext().GetOwner().AddBindings(bindings);
                }
            }

            // Deferred and lifted results are returned uncached. A null result is cached as
            // Terminal, so a later call for the same type returns Terminal rather than null.
            if (options.IsDeferred() || lifted)
                return result;

            cache.Add(type, result ?? Constants.OperandBase.Terminal);
            return result;
        }

        /// <summary>
        /// The lifted path calls this after a clean Accept; the base class ignores the callable
        /// type and defers to ResolveFallback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual ExpressionModel.Expression2 ResolveFallbackWith(Data.Options.OptionSet options, ModelTypes.TypeInfo type)
        {
            return ResolveFallback(options);
        }

        /// <summary>
        /// Reports a message and produces no expression.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 ResolveFallback(Data.Options.OptionSet options)
        {
            options.GetSiblingCursor().ReportMessage(1946, Location, Messages.StringTable.Get(5112));
            return null;
        }

        /// <summary>
        /// With a resolved owner, validates the target against it and returns the owner signature
        /// or null. Otherwise builds a signature with one PassthroughNode argument per target
        /// parameter, carrying that parameter's type and binding kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual Signatures.MethodSignature CollectParameters(Data.Options.OptionSet options, Cursors.FieldCursor cursor, ModelTypes.TypeInfo type)
        {
            ParameterLists.ContextHandle handle = Generated.Proxies.SecuredProxyType.GetMemberOwner(type);
            if (GetOwnerType() != Signatures.MethodSignature.Unset)
            {
                if (ValidateArguments(options, cursor, type, handle))
                    return GetOwnerType();

                return null;
            }

            ParameterDeclarations.Argument[] arguments = new ParameterDeclarations.Argument[handle.GetParameterCount()];
            for (int index = 0; index < handle.GetParameterCount(); index++)
            {
                // The test is bitwise, so any kind containing the OUT bit aborts with null; the
                // detail is reported only outside deferred mode.
                if ((handle.GetParameters()[index].GetBindingKind() & ParameterDeclarations.Argument.BindingKind.OUT) != 0)
                {
                    if (!options.IsDeferred())
                    {
                        options.GetSiblingCursor().ReportDetail(1688, Location, Messages.StringTable.Get(5238), type.GetName());
                    }
                    return null;
                }

                arguments[index] = new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(handle.GetParameterTypes()[index], Location), null, handle.GetParameters()[index].GetBindingKind(), null, Location);
            }

            return Signatures.MethodSignature.FromArrays(arguments, handle.GetParameterTypes());
        }

        /// <summary>
        /// Refused when method groups are disallowed. When locals or this are captured and the
        /// current module has a closure type, the host is reattached under the current context
        /// owner. The node is then marked Bound with ResultType TypeDescriptor.Primary, provided
        /// CanBindTo agrees.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 ReplaceSymbol(Data.Options.OptionSet options)
        {
            if (options.HasAll(Data.Options.OptionSet.OptionFlags.DisallowMethodGroups))
            {
                options.GetSiblingCursor().ReportMessage(1706, Location, Messages.StringTable.Get(5500));
                return null;
            }

            if (options.HasAny(Data.Options.OptionSet.OptionFlags.CapturesLocals | Data.Options.OptionSet.OptionFlags.CapturesThis)
                && options.GetStringTable().ModuleRegistry.GetCurrentModule().GetClosureType() != null)
            {
                Targets.AttributeTarget owner = options.GetReferenceInfo().Context.GetEmitter();
                Targets.AttributeTarget previous = Host.GetEmitter();
                if (!ReferenceEquals(previous, owner))
                {
                    App.Tree.LayoutNode node = Host;
                    // Climbs from Host to the node whose parent is the host's owner, or to the
                    // owner itself, then reparents that node under the new owner. Host's owner
                    // must be on Host's parent chain for this loop to end.
                    while (!ReferenceEquals(node.Parent, previous) && !ReferenceEquals(node, previous))
                    {
                        node = node.Parent;
                    }

                    node.Parent = owner;
                    owner.Attach(Host, previous);
                    node.Context.Include(owner);
                }
            }

            // State and ResultType are assigned before CanBindTo, so they stay set even when it
            // fails and null is returned.
            State = ExpressionModel.EmitState.Bound;
            ResultType = Descriptors.TypeDescriptor.Primary;
            if (!CanBindTo(options))
                return null;

            return this;
        }

        /// <summary>
        /// The base class accepts binding when the owner signature's TryBindModifiers succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanBindTo(Data.Options.OptionSet options)
        {
            return GetOwnerType().TryBindModifiers(options);
        }

        /// <summary>
        /// Writes no IL for this node itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Visit(ILWriting.ILWriter writer)
        {
        }

        /// <summary>
        /// Callback taking untyped arguments: state must be an OptionSet and symbol a NamedSymbol,
        /// or the casts throw. Nothing is reported while options.Node is a MethodBodyEmitter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReportUnresolved(object state, object symbol, Context.SourceLocation location)
        {
            Data.Options.OptionSet options = (Data.Options.OptionSet)state;
            if (options.Node is MethodBodyRewriting.MethodBodyEmitter)
            {
                return;
            }

            Symbols.NamedSymbol named = (Symbols.NamedSymbol)symbol;
            options.GetSiblingCursor().ReportDetail(1686, location, Messages.StringTable.Get(5660), named.Name());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDisplayText()
        {
            return GetKindName();
        }

        /// <summary>
        /// Shared by ResolveInternal and ResolveCachedSymbol. It collects the signature and picks
        /// the host, specialized in deferred mode, which may fill bindings. When the host requires
        /// a target, a non-null target type that is not void, not object and not a reference type
        /// is rejected with error 4010. Otherwise the host is rebound for the current module.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CodeEmit.ExpressionEmitter CreateEmitter(Data.Options.OptionSet options, Cursors.FieldCursor cursor, ModelTypes.TypeInfo targetType, ModelTypes.TypeInfo type, ref System.Collections.Generic.HashSet<BindingNodes.BindingNode> bindings)
        {
            Signatures.MethodSignature signature = CollectParameters(options, cursor, type);
            if (signature == null)
                return null;

            Hosting.EmitterHost host;
            if (options.IsDeferred())
                host = (Hosting.EmitterHost)Host.Specialize(ref bindings);
            else
                host = Host;

            if (host.RequiresTarget())
            {
                ModelTypes.TypeInfo target = targetType;
                if (target != null
                    && target.Kind != MemberKinds.TypeKind.Void
                    && target != options.GetCursor().GetModule().Types.GetObjectType()
                    && !target.IsReferenceType())
                {
                    options.GetSiblingCursor().ReportError(4010, Location, Messages.StringTable.Get(5950), GetDisplayText(), type.GetName());
                    return null;
                }

                host = host.Rebind(options, options.GetStringTable().ModuleRegistry.GetCurrentModule(), signature, targetType, type, Location);
                // A parameter an async body cannot take has been reported.
                if (host == null)
                    return null;
            }

            // A null targetType becomes TypeDescriptor.Septenary, the same value ResolveInternal
            // refuses up front.
            return CreateResult(targetType ?? Descriptors.TypeDescriptor.Septenary, type, signature, host);
        }

        /// <summary>
        /// Overridable factory; the base class builds an ExpressionEmitter from the signature,
        /// host, both types and Location.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual CodeEmit.ExpressionEmitter CreateResult(ModelTypes.TypeInfo targetType, ModelTypes.TypeInfo type, Signatures.MethodSignature signature, Hosting.EmitterHost host)
        {
            return new CodeEmit.ExpressionEmitter(signature, host, targetType, type, Location);
        }

        /// <summary>
        /// The copy's Host is replaced with the host as cloned through the context, so the two
        /// binders do not share it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RemapHost(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            MemberBinder copy = (MemberBinder)target;
            copy.Host = (Hosting.EmitterHost)context.Clone(Host);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object AcceptVisitor(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Wraps the result of a lifted rewrite. Binding forwards to the inner expression, and the
        /// fallback passes the inner fallback as the single argument of a named call.
        /// </summary>
        private class CachedMemberBinder : ExpressionModel.ExpressionVisitor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CachedMemberBinder(ExpressionModel.Expression2 inner)
                : base(inner)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override ExpressionModel.Expression2 ResolveFallback(Data.Options.OptionSet options)
            {
                Compilation.NodeList items = new Compilation.NodeList(1);
                items.Add(new Ast.ListItem(Inner.ResolveFallback(options)));
                return CreateCall(options, Messages.StringTable.Get(6048), items);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override ExpressionModel.Expression2 ReplaceSymbol(Data.Options.OptionSet options)
            {
                // A null inner bind makes the wrapper fail too; otherwise State and ResultType
                // mirror the bound inner expression.
                Inner = Inner.Bind(options);
                if (Inner == null)
                    return null;

                State = Inner.State;
                ResultType = Inner.Type;
                return this;
            }
        }
    }
}
