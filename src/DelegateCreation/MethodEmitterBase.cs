/*
 * Turns a method-group node into delegate-creation code. PrepareCall resolves the group against
 * the delegate type's invoke member, checks the chosen candidate, stores the constructor used
 * later by Newobj, and may replace the receiver with a boxed form. BuildArgumentList makes one
 * placeholder argument per invoke parameter, so overload resolution runs as if the method were
 * called with the delegate's parameters. MatchesSignature uses the same placeholders in probing
 * mode to test compatibility without building anything. Resolution failures come back through the
 * IExpressionVisitor callbacks into ReportMismatch, and EmitBody relies on the slot and
 * Constructor values that PrepareCall left behind.
 */
namespace DelegateCreation
{
    internal abstract class MethodEmitterBase : ExpressionModel.Expression2, OverloadResolution.CollectionNode.IExpressionVisitor
    {
        /// <summary>
        /// Null until PrepareCall runs; EmitBody passes it to Newobj, so EmitBody must not run
        /// before a successful PrepareCall.
        /// </summary>
        protected ModelMethods.AttributeBuilderSource Constructor;

        /// <summary>
        /// Holds the method group, whose Instance is the receiver (null for a static target);
        /// PrepareCall replaces it with the rewritten node that RewriteNode returns.
        /// </summary>
        protected MethodGroups.ExpressionNode slot;

        /// <summary>
        /// When true, PrepareCall skips the special-method check done by CheckSpecialMethod.
        /// </summary>
        private bool isDeferred;

        public bool IsDeferred
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.isDeferred;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.isDeferred = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool HasChainedNode()
        {
            // Only the receiver can carry a chained node, so a group with no instance always
            // answers false.
            ExpressionModel.Expression2 instance = this.slot.Instance;
            return instance != null && instance.HasChainedNode();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Compilation.NodeList BuildArgumentList(object options, object parameters, object types, Context.SourceLocation location)
        {
            // The list is sized to the parameter count, and each iteration adds exactly one
            // placeholder in parameter order.
            Compilation.NodeList arguments = new Compilation.NodeList(((ParameterLists.ContextHandle)parameters).GetCount());
            for (int i = 0; i < ((ParameterLists.ContextHandle)parameters).GetCount(); i++)
            {
                // Masking with RefOutMask keeps only the ref/out bits; any other combination of
                // modifiers falls through to ArgumentKind.None.
                ParameterDeclarations.Argument.BindingKind binding = ((ParameterLists.ContextHandle)parameters).GetParameters()[i].GetModifiers() & ParameterDeclarations.Argument.BindingKind.RefOutMask;
                Ast.ListItem.ArgumentKind kind;
                if (binding == ParameterDeclarations.Argument.BindingKind.REF)
                {
                    kind = Ast.ListItem.ArgumentKind.Ref;
                }
                else if (binding == ParameterDeclarations.Argument.BindingKind.OUT)
                {
                    kind = Ast.ListItem.ArgumentKind.Out;
                }
                else
                {
                    kind = Ast.ListItem.ArgumentKind.None;
                }

                // The types array is read with the same index as the parameter list, so it must
                // hold one entry per parameter in the same order.
                ModelTypes.TypeInfo type = (ModelTypes.TypeInfo)((object[])types)[i];
                // A dynamic parameter type is replaced with the selection's object type, so
                // resolution matches against a concrete type.
                if (type.TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic)
                {
                    type = ((Data.Options.OptionSet)options).GetSelection().ObjectType;
                }

                // PassthroughNode carries only a type and location and stands for a value of that
                // type during resolution.
                arguments.Add(new Ast.ListItem(new Rewriting.PassthroughNode(type, location), kind));
            }

            return arguments;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionModel.Expression2 VisitCallSite(Data.Options.OptionSet options)
        {
            // The first argument wraps the delegate type; the second is the receiver, or a
            // DiagnosticWriter at this location when the group has no instance.
            Compilation.NodeList arguments = new Compilation.NodeList(2);
            arguments.Add(new Ast.ListItem(new ArgumentWrappers.ArgumentWrapper(type, location)));
            if (this.slot.Instance != null)
            {
                arguments.Add(new Ast.ListItem(this.slot.Instance));
            }
            else
            {
                arguments.Add(new Ast.ListItem(new Diagnostics.DiagnosticWriter(location)));
            }

            // If the predefined factory method exists, it is called with the resolved group as its
            // instance. Otherwise a nested conditional node is built from string table entries,
            // and the resolved group is added as a third argument.
            ModelMethods.AttributeBuilderSource factory = options.GetCursor().GetPredefined().FactoryMethod.Get();
            ExpressionModel.Expression2 target;
            if (factory != null)
            {
                MethodGroups.ExpressionNode group = MethodGroups.ExpressionNode.Create(factory, factory.GetDeclaringType(), location);
                group.Instance = this.slot.ResolveTarget(options);
                target = group;
            }
            else
            {
                target = new ConditionalNodes.ConditionalNode(
                    new ConditionalNodes.ConditionalNode(
                        new BinaryNodes.BinaryNode(Messages.StringTable.Get(6600), Messages.StringTable.Get(978), location),
                        Messages.StringTable.Get(73864), location),
                    Messages.StringTable.Get(73884), location);
                arguments.Add(new Ast.ListItem(this.slot.ResolveTarget(options)));
            }

            // A null result from binding or from the conversion below is passed on as null, so
            // callers treat it as failure.
            ExpressionModel.Expression2 result = new Bindings.BindingNode(target, arguments).Resolve(options);
            if (result == null)
            {
                return null;
            }

            // Converts the bound call to the delegate type before it is resolved in turn.
            result = BindingSupport.ExpressionBuilder.EmitConversion(options, result, type, location);
            if (result == null)
            {
                return null;
            }

            return result.ResolveTarget(options);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckConditionalAccess(Data.Options.OptionSet options)
        {
            // With the ConditionalAccessReceiver flag set, conditional access on the group is
            // allowed and no check is made.
            if (options.HasAll(Data.Options.OptionSet.OptionFlags.ConditionalAccessReceiver))
            {
                return;
            }

            if (this.slot.HasConditionalAccess())
            {
                ReportOperatorError(options, location, Messages.StringTable.Get(62436), this.slot.Type);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override ExpressionModel.Expression2 PrepareCall(Data.Options.OptionSet options)
        {
            // Both values come from the delegate type: the constructor is kept for EmitBody, and
            // invokeMethod supplies the parameters and return type that candidates must match.
            this.Constructor = Generated.Proxies.SecuredProxyType.ToRuntimeHandle(type);
            ModelMethods.AttributeBuilderSource invokeMethod = Generated.Proxies.SecuredProxyType.InvokeNamedMember(type);
            CheckConditionalAccess(options);
            Compilation.NodeList arguments = BuildArgumentList(options, invokeMethod.GetParameterList(),
                invokeMethod.GetParameterList().GetTypes(), location);
            // Passing this as the visitor routes resolution failures to ArgumentMismatch or
            // NoArgumentMatch below. A null result means a failure was already reported, so
            // PrepareCall stops without reporting again.
            this.slot = this.slot.RewriteNode(options, ref arguments, this, OverloadResolution.CollectionNode.ResolutionFlags.Covariant);
            if (this.slot == null)
            {
                return null;
            }

            ModelMethods.AttributeBuilderSource method = this.slot.GetBestCandidate();
            // A candidate declared on a nullable type is rejected with error 1728, and no delegate
            // is built.
            if (method.GetDeclaringType().IsNullable())
            {
                options.GetSiblingCursor().Error(1728, location, Messages.StringTable.Get(73916), method.GetName());
                return null;
            }

            if (!this.IsDeferred)
            {
                Bindings.BindingNode.CheckSpecialMethod(options, method, location);
            }

            // For an interceptor, the receiver becomes its CurrentNode. A value-typed extended
            // type is reported as error 1113, but the remaining checks still run.
            Interception.ProxyInterceptor interceptor = this.slot as Interception.ProxyInterceptor;
            if (interceptor != null)
            {
                this.slot.Instance = interceptor.CurrentNode;
                ModelTypes.TypeInfo extendedType = interceptor.CurrentNode.Type;
                if (ModelTypes.TypeInfo.IsValueType(extendedType))
                {
                    options.GetSiblingCursor().Error(1113, location, Messages.StringTable.Get(74100),
                        method.GetName(), extendedType.GetName());
                }
            }

            // A dynamic candidate return type is compared as object. On a mismatch, ReportMismatch
            // receives the method's declared return type, not this substituted one.
            ModelTypes.TypeInfo returnType = this.slot.GetCandidateReturnType();
            if (returnType.TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic)
            {
                returnType = options.GetSelection().ObjectType;
            }

            if (!Generated.Proxies.SecuredProxyType.AreEquivalent(options, returnType, invokeMethod.GetReturnType()))
            {
                ReportMismatch(options, method, method.GetReturnType());
            }

            // A conditionally excluded candidate gets error 762 if its definition is a partial
            // definition, and error 1618 otherwise.
            if (this.slot.IsConditionallyExcluded())
            {
                options.GetSiblingCursor().AddRelatedSymbol(method);
                MethodDeclarations.DescriptorBase definition = method.GetDefinition() as MethodDeclarations.DescriptorBase;
                if (definition != null && definition.IsPartialDefinition())
                {
                    options.GetSiblingCursor().Error(762, location, Messages.StringTable.Get(74258), method.GetName());
                }
                else
                {
                    options.GetSiblingCursor().Error(1618, location, Messages.StringTable.Get(74382),
                        TypeAnalysis.TypeHelpers.FormatBoxedReference(method));
                }
            }

            ExpressionModel.Expression2 instance = this.slot.Instance;
            // A receiver that is a generic parameter or not a reference type is wrapped in
            // InexactMatch to the object type, so it is boxed before use as the delegate target. A
            // by-ref-like or special runtime receiver is first reported with a null return type,
            // yet it is still wrapped.
            if (instance != null && (instance.Type.IsGenericParameter() || !ModelTypes.TypeInfo.IsReferenceType(instance.Type)))
            {
                if (instance.Type.IsByRefLike() || instance.Type.IsSpecialRuntimeType())
                {
                    ReportMismatch(options, method, null);
                }

                this.slot.Instance = new InexactMatching.InexactMatch(instance, options.GetSelection().ObjectType);
            }

            // Returning this makes the node itself the resolved expression, so EmitBody emits it.
            state = ExpressionModel.EmitState.Value;
            return this;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void EmitBody(ILWriting.ILWriter writer)
        {
            ModelMethods.AttributeBuilderSource method;
            ArgumentEmission.ArgumentLoader loader;
            // The receiver becomes the delegate target; NeedsAddress decides whether its address
            // or its value is loaded. A static target gets null.
            if (this.slot.Instance != null)
            {
                loader = new ArgumentEmission.ArgumentLoader(this.slot.Instance, false);
                loader.EmitLoad(writer, this.slot.NeedsAddress());
            }
            else
            {
                writer.EmitNull();
            }

            method = this.slot.GetBestCandidate();
            // Virtual dispatch is used only for virtual methods on non-struct types that the slot
            // does not mark non-virtual. Dup is needed because Ldvirtftn consumes an object
            // reference: the stack goes [obj] to [obj,obj] to [obj,fnptr], the same shape Ldftn
            // gives with [target,fnptr].
            if (!method.GetDeclaringType().IsStruct() && method.IsVirtual() && !this.slot.IsNonVirtual())
            {
                writer.Emit(System.Reflection.Emit.OpCodes.Dup);
                writer.Emit(System.Reflection.Emit.OpCodes.Ldvirtftn, method);
            }
            else
            {
                writer.Emit(System.Reflection.Emit.OpCodes.Ldftn, method);
            }

            // Newobj takes the target and function pointer from the stack and leaves the new
            // delegate.
            writer.Emit(System.Reflection.Emit.OpCodes.Newobj, this.Constructor);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void VisitNode(FlowAnalysis.CanHandleContext context)
        {
            // The base node is visited first, then the method group, so visitors also see the
            // receiver and candidates.
            base.VisitNode(context);
            this.slot.VisitNode(context);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReportMismatch(Data.Options.OptionSet options,
            ModelMethods.AttributeBuilderSource method,
            ModelTypes.TypeInfo returnType)
        {
            ModelMethods.AttributeBuilderSource invokeMethod = Generated.Proxies.SecuredProxyType.InvokeNamedMember(type);
            string methodName;
            // With a receiver the name is shown without its suffix; a static target uses the
            // fuller formatted reference.
            if (this.slot.Instance != null)
            {
                methodName = Generated.Proxies.SecuredProxyType.GetNameWithoutSuffix(method);
            }
            else
            {
                methodName = TypeAnalysis.TypeHelpers.FormatReference(method);
            }

            // Both symbols are attached before whichever error below is raised.
            options.GetSiblingCursor().AddRelatedSymbol(type);
            options.GetSiblingCursor().AddRelatedSymbol(method);

            // In Legacy mode error 410 is always used, with the method's declared return type,
            // whatever returnType was passed.
            if (options.GetCursor().GetCompiler().GetSettings().Version == AccessModes.AccessMode.Legacy)
            {
                options.GetSiblingCursor().Error(410, location,
                    Messages.StringTable.Get(74530), new string[]
                {
                    method.GetReturnType().GetName(), methodName,
                    invokeMethod.GetReturnType().GetName(),
                    Generated.Proxies.SecuredProxyType.GetNameWithoutSuffix(invokeMethod)
                });
                return;
            }

            // A null returnType, passed by the resolution callbacks and by the by-ref-like
            // receiver check, gives error 123, which names only the method and the invoke member.
            if (returnType == null)
            {
                options.GetSiblingCursor().Error(123, location,
                    Messages.StringTable.Get(74772), methodName,
                    Generated.Proxies.SecuredProxyType.GetNameWithoutSuffix(invokeMethod));
                return;
            }

            // A by-ref invoke return type gets its own error, 8189, before the general return-type
            // error.
            if (invokeMethod.GetReturnType().Kind == MemberKinds.TypeKind.ByRef)
            {
                options.GetSiblingCursor().Error(8189, location,
                    Messages.StringTable.Get(74928),
                    Generated.Proxies.SecuredProxyType.GetNameWithoutSuffix(invokeMethod));
                return;
            }

            // Otherwise error 407 names the found return type, the method, the expected return
            // type and the invoke member.
            options.GetSiblingCursor().Error(407, location,
                Messages.StringTable.Get(75054), new string[]
            {
                returnType.GetName(), methodName,
                invokeMethod.GetReturnType().GetName(),
                Generated.Proxies.SecuredProxyType.GetNameWithoutSuffix(invokeMethod)
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool MatchesSignature(object options, object group, object delegateType)
        {
            // Follows the same path as PrepareCall, but with ProbingOnly and no visitor, so no
            // callback diagnostics are raised. It returns true only when resolution succeeds and
            // the return types are equivalent, and unlike PrepareCall it does not turn a dynamic
            // return type into object.
            ModelMethods.AttributeBuilderSource invokeMethod = Generated.Proxies.SecuredProxyType.InvokeNamedMember(delegateType);
            Compilation.NodeList arguments = BuildArgumentList(options, invokeMethod.GetParameterList(),
                invokeMethod.GetParameterList().GetTypes(), ((ExpressionModel.Expression2)group).GetLocation());
            group = ((MethodGroups.ExpressionNode)group).RewriteNode((Data.Options.OptionSet)options, ref arguments, null,
                OverloadResolution.CollectionNode.ResolutionFlags.Covariant | OverloadResolution.CollectionNode.ResolutionFlags.ProbingOnly);
            if (group == null)
            {
                return false;
            }

            return Generated.Proxies.SecuredProxyType.AreEquivalent(options,
                ((MethodGroups.ExpressionNode)group).GetCandidateReturnType(), invokeMethod.GetReturnType());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool OverloadResolution.CollectionNode.IExpressionVisitor.AmbiguousCandidates(
            Data.Options.OptionSet options,
            ModelMembers.ArrayNode best,
            ModelMembers.ArrayNode ambiguous)
        {
            // Ambiguity is not reported here; returning false leaves it to the resolver.
            // TypeInferenceFailed below behaves the same way.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool OverloadResolution.CollectionNode.IExpressionVisitor.ArgumentMismatch(
            Data.Options.OptionSet options,
            ModelMembers.ArrayNode best,
            Ast.ListItem argument, int index)
        {
            // Reports with a null return type, which outside Legacy mode gives error 123.
            // Returning true signals that the failure has been reported.
            ReportMismatch(options, (object)best as ModelMethods.AttributeBuilderSource, null);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool OverloadResolution.CollectionNode.IExpressionVisitor.NoArgumentMatch(
            Data.Options.OptionSet options,
            ModelMembers.ArrayNode best)
        {
            ReportMismatch(options, (object)best as ModelMethods.AttributeBuilderSource, null);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool OverloadResolution.CollectionNode.IExpressionVisitor.TypeInferenceFailed(
            Data.Options.OptionSet options,
            ModelMembers.ArrayNode best)
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected MethodEmitterBase()
        {
            // Runs on every construction, before any member of the emitter is used.
            Startup.Initializer.Initialize();
        }
    }
}
