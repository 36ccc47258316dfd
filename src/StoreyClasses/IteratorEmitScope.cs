/*
 * Builds the hidden class behind an iterator method. GetParameterTypes picks the element type and
 * the interface list, and it must run before EmitMembers, because it sets elementTypeNode and the
 * two generic interface fields that EmitMembers and AddCurrentProperty read. EmitMembers then
 * adds, in order: the current-value and state fields, per-parameter copy fields when the owner
 * flag IsEnumerable is set, the Current properties, an initializer, Reset and the GetEnumerator
 * methods. AddMembers writes the original parameter fields and then their copies. Each
 * GetEnumerator body either hands back the running instance or builds a new one, copying `this`
 * and the stored parameter values into it.
 */
namespace StoreyClasses
{
    using System;
    using System.Collections.Generic;
    using System.Reflection.Emit;
    using System.Runtime.CompilerServices;

    internal partial class IteratorEmitScope : Scopes.EmitScope
    {
        /// <summary>
        /// Descriptor of the iterator method. ElementType supplies the element type, and
        /// IsEnumerable decides whether enumerable interfaces, parameter copies and GetEnumerator
        /// methods are generated.
        /// </summary>
        public readonly IteratorMethods.OwnerType owner;
        /// <summary>
        /// Index-parallel to kWYwQysWoj, with a null entry where a parameter is not enabled. The
        /// whole list stays null unless the owner flag is set and kWYwQysWoj is non-null.
        /// </summary>
        private List<ParameterBinding.ParameterHandler> parameterCopies;
        /// <summary>
        /// Set in GetParameterTypes and reused as the type of the current-value field and of the
        /// generic Current property.
        /// </summary>
        private Typing.TypedNode elementTypeNode;
        private AttributeRecords.AccessorMethod currentAccessor;
        private AttributeRecords.AccessorMethod stateAccessor;
        /// <summary>
        /// Stays null when the generic enumerator symbol does not resolve. In that case no generic
        /// Current property is added and GetEnumerator has only its untyped form.
        /// </summary>
        private ModelTypes.TypeInfo genericEnumeratorType;
        /// <summary>
        /// Stays null unless the owner flag is set and the generic enumerable symbol resolves.
        /// </summary>
        private ModelTypes.TypeInfo genericEnumerableType;

        /// <summary>
        /// Returns the current-value field accessor created in EmitMembers. AddCurrentProperty
        /// wraps it in a FieldWriter for every Current getter, so it is null until EmitMembers has
        /// run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public AttributeRecords.AccessorMethod ReadAccessor() => 
            this.currentAccessor;

        /// <summary>
        /// Returns the state field accessor created in EmitMembers, or null before that.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public AttributeRecords.AccessorMethod WriteAccessor() => 
            this.stateAccessor;

        /// <summary>
        /// Exposes kWYwQysWoj as an IList. AccessorBody uses its Count to size the assignment list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public IList<ParameterBinding.ParameterHandler> Members() => 
            this.kWYwQysWoj;

        /// <summary>
        /// Keeps every option bit the base produces and only ORs in DEBUGGER_HIDDEN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override AttributeModel.BindingOptions DefineDefaultConstructor(bool flag)
        {
            AttributeModel.BindingOptions options = base.DefineDefaultConstructor(flag);
            options.SetModifiers(options.gFT8yvuNrQ() | ModifierFlags.ModifierFlags.DEBUGGER_HIDDEN);
            return options;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ModelTypes.TypeInfo[] GetInterfaces(out Syntax.ExpressionNode baseType)
        {
            // When x8gwqHU6Bk() is non-null, the owner's element type is mapped through it before
            // any interface is built, so all interfaces and properties share the mapped type.
            ModelTypes.TypeInfo elementType = this.owner.ElementType;
            if (this.x8gwqHU6Bk() != null)
            {
                elementType = this.x8gwqHU6Bk().ydQz2otHGr(elementType);
            }
            this.elementTypeNode = new Rewriting.PassthroughNode(elementType, this.irVa6s446EH());
            // A capacity of 5 matches the most entries the list can get: two enumerable
            // interfaces, the two fixed ones and the generic enumerator.
            List<ModelTypes.TypeInfo> list = new List<ModelTypes.TypeInfo>(5);
            // The enumerable interfaces come first and only when the owner flag is set. For
            // example, with the flag set, element type int and both generic symbols resolving, the
            // list is: non-generic enumerable, generic enumerable, IEnumeratorType, h6S4KXpChm4,
            // generic enumerator.
            if (this.owner.IsEnumerable)
            {
                list.Add((ModelTypes.TypeInfo) this.FindModule().G7lnXCPPq9().IEnumerableType);
                // If this symbol fails to resolve, the generic enumerable is silently left out and
                // genericEnumerableType stays null.
                if (this.GetCursor().LUD45EsaD0V().GenericIEnumerableType.TryResolve())
                {
                    this.genericEnumerableType = this.GetCursor().LUD45EsaD0V().GenericIEnumerableType.GetTarget().dGa4axsCx65(this.GetCursor(), new ModelTypes.TypeInfo[] { elementType });
                    list.Add(this.genericEnumerableType);
                }
            }
            list.Add((ModelTypes.TypeInfo) this.FindModule().G7lnXCPPq9().IEnumeratorType);
            list.Add((ModelTypes.TypeInfo) this.FindModule().G7lnXCPPq9().h6S4KXpChm4);
            WellKnownTypeLookups.LazySymbol enumeratorSymbol = this.GetCursor().LUD45EsaD0V().GenericIEnumeratorType;
            if (enumeratorSymbol.TryResolve())
            {
                this.genericEnumeratorType = enumeratorSymbol.GetTarget().dGa4axsCx65(this.GetCursor(), new ModelTypes.TypeInfo[] { elementType });
                list.Add(this.genericEnumeratorType);
            }
            // No base-type expression is returned. Owner is set instead to the same type that the
            // untyped Current property returns.
            baseType = null;
            this.Owner = this.FindModule().G7lnXCPPq9().NiO4qtMor7T;
            return list.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CanEmitMembers()
        {
            // Both accessors must exist before AddCurrentProperty runs, because each getter reads
            // the current-value field through ReadAccessor.
            this.currentAccessor = this.AddCompilerGeneratedField(Messages.StringTable.XXj41KveaYT(136274), this.elementTypeNode);
            this.stateAccessor = this.AddCompilerGeneratedField(Messages.StringTable.XXj41KveaYT(136294), new Rewriting.PassthroughNode(this.FindModule().G7lnXCPPq9().TkN4K4He9Ca, this.irVa6s446EH()));
            if (this.owner.IsEnumerable && (this.kWYwQysWoj != null))
            {
                // Copies are only made for enumerable owners. Each enabled parameter gets a new
                // handler whose field name is a fixed prefix plus the original field name; a
                // disabled one gets null so that the indexes stay aligned.
                this.parameterCopies = new List<ParameterBinding.ParameterHandler>(this.kWYwQysWoj.Count);
                foreach (ParameterBinding.ParameterHandler current in this.kWYwQysWoj)
                {
                    ParameterBinding.ParameterHandler item;
                    if (current.GetIsEnabled())
                    {
                        item = new ParameterBinding.ParameterHandler(current, Messages.StringTable.XXj41KveaYT(136318) + current.Field.ynqkdDrjl4());
                    }
                    else
                    {
                        item = null;
                    }
                    this.parameterCopies.Add(item);
                }
            }
            // The generic Current is added before the untyped one, and only when the generic
            // enumerator interface resolved in GetParameterTypes.
            if (this.genericEnumeratorType != null)
            {
                this.AddCurrentProperty(true);
            }
            this.AddCurrentProperty(false);
            new InitializerBuilder(this);
            this.AddResetMethod();
            if (this.owner.IsEnumerable)
            {
                Syntax.ExpressionNode interfaceType = new Rewriting.PassthroughNode(this.FindModule().G7lnXCPPq9().IEnumerableType, this.irVa6s446EH());
                MemberNames.CacheOptions name = new MemberNames.CacheOptions(Messages.StringTable.XXj41KveaYT(136328), (TypeEmit.TypeParameterSet) null, interfaceType, Context.SourceLocation.gtw43pt4v0B);
                // Without a generic enumerator there is a single untyped GetEnumerator, and it
                // carries the instance-creating AccessorBody itself.
                if (this.genericEnumeratorType == null)
                {
                    this.YcEePfJ7lW().Add((MemberModel.CacheBackend) AccessorBuilder.Create(this, new Rewriting.PassthroughNode(this.FindModule().G7lnXCPPq9().IEnumeratorType, this.irVa6s446EH()), name));
                }
                else
                {
                    // With a generic enumerator, the generic GetEnumerator gets the AccessorBody.
                    // The untyped one gets a body that wraps a FieldReader built on the generic
                    // method, so both methods share one creation path. The untyped method is
                    // registered first.
                    interfaceType = new Rewriting.PassthroughNode(this.genericEnumerableType, this.irVa6s446EH());
                    MemberNames.CacheOptions genericName = new MemberNames.CacheOptions(Messages.StringTable.XXj41KveaYT(136328), (TypeEmit.TypeParameterSet) null, interfaceType, Context.SourceLocation.gtw43pt4v0B);
                    AccessorBuilder genericMethod = AccessorBuilder.Create(this, new Rewriting.PassthroughNode(this.genericEnumeratorType, this.irVa6s446EH()), genericName);
                    ReturnStatements.EmitterBlockBase forward = new ReturnStatements.EmitterBlockBase(new Bindings.BindingNode(new FieldReader(genericMethod, this.irVa6s446EH()), null), this.irVa6s446EH());
                    AccessorBuilder method = AccessorBuilder.Create(this, new Rewriting.PassthroughNode(this.FindModule().G7lnXCPPq9().IEnumeratorType, this.irVa6s446EH()), name, forward);
                    this.YcEePfJ7lW().Add((MemberModel.CacheBackend) method);
                    this.YcEePfJ7lW().Add((MemberModel.CacheBackend) genericMethod);
                }
            }
            // The base runs only after every generated member has been registered.
            return base.CanEmitMembers();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCurrentProperty(bool generic)
        {
            Typing.TypedNode propertyType;
            Syntax.ExpressionNode interfaceType;
            // With generic set, the property implements the generic enumerator's Current and
            // returns the element type. Otherwise it implements IEnumeratorType's Current and returns
            // NiO4qtMor7T, the type also given to Owner.
            if (generic)
            {
                interfaceType = new Rewriting.PassthroughNode(this.genericEnumeratorType, this.irVa6s446EH());
                propertyType = this.elementTypeNode;
            }
            else
            {
                interfaceType = new Rewriting.PassthroughNode(this.GetCursor().FindModule().G7lnXCPPq9().IEnumeratorType, this.irVa6s446EH());
                propertyType = new Rewriting.PassthroughNode(this.FindModule().G7lnXCPPq9().NiO4qtMor7T, this.irVa6s446EH());
            }
            MemberNames.CacheOptions name = new MemberNames.CacheOptions(Messages.StringTable.XXj41KveaYT(136358), (TypeEmit.TypeParameterSet) null, interfaceType, this.irVa6s446EH());
            // The getter is an empty generated block whose only statement is built from a
            // FieldWriter on the current-value accessor.
            Targets.AttributeTarget getterBody = new Targets.AttributeTarget(this.FindModule(), Signatures.MethodSignature.Empty, this.irVa6s446EH(), App.Tree.LayoutNode.NodeFlags.Generated | App.Tree.LayoutNode.NodeFlags.Implicit);
            getterBody.AppendChild(new ReturnStatements.EmitterBlockBase(new FieldWriter(this.ReadAccessor(), this.irVa6s446EH()), this.irVa6s446EH()));
            // The property and its getter are flagged compiler-generated, and the property is also
            // flagged debugger-hidden.
            PropertyDeclarations.IdentifierNode property = new PropertyDeclarations.IdentifierNode(this, propertyType, ModifierFlags.ModifierFlags.COMPILER_GENERATED | ModifierFlags.ModifierFlags.DEBUGGER_HIDDEN, name, null);
            property.Get = new PropertyDeclarationBases.CodeLengthSet.GetAccessor(property, ModifierFlags.ModifierFlags.COMPILER_GENERATED, null, this.irVa6s446EH());
            property.Get.vWDagmd6Acw(getterBody);
            this.YcEePfJ7lW().Add((MemberModel.CacheBackend) property);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddResetMethod()
        {
            // Public, parameterless method returning HkO4KD7DopU. It is registered before its body
            // is attached.
            GeneratedMethods.MethodBody method = new GeneratedMethods.MethodBody((Emit.Generated.ProxyTypeBase) this, (Syntax.ExpressionNode) new Rewriting.PassthroughNode(this.FindModule().G7lnXCPPq9().HkO4KD7DopU, this.irVa6s446EH()), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.COMPILER_GENERATED | ModifierFlags.ModifierFlags.DEBUGGER_HIDDEN, new MemberNames.CacheOptions(Messages.StringTable.XXj41KveaYT(136376), this.irVa6s446EH()), Signatures.MethodSignature.Empty, (ItemRegistry.ItemCollection) null);
            this.YcEePfJ7lW().Add((MemberModel.CacheBackend) method);
            method.vWDagmd6Acw(new Targets.AttributeTarget(this.FindModule(), method.GetSignature(), this.irVa6s446EH(), App.Tree.LayoutNode.NodeFlags.Generated | App.Tree.LayoutNode.NodeFlags.Implicit));
            // If the NotSupportedExceptionType type cannot be resolved, the body stays empty. Otherwise its only
            // statement wraps a parameterless construction of that type.
            ModelTypes.TypeInfo thrownType = this.GetCursor().LUD45EsaD0V().NotSupportedExceptionType.GetOrResolveTarget();
            if (thrownType != null)
            {
                method.GetBodyBlock().AppendChild(new Throws.ThrowNode(new CodeWrapping.CallEmitter(new Rewriting.PassthroughNode(thrownType, this.irVa6s446EH()), null, this.irVa6s446EH()), this.irVa6s446EH()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AddMembers(ILWriting.ILWriter writer, List<ParameterBinding.ParameterHandler> parameters)
        {
            // The original parameter fields are written first and the copies after them.
            base.AddMembers(writer, parameters);
            // parameterCopies is null for non-enumerable owners, and then only the original fields
            // are written.
            if (this.parameterCopies != null)
            {
                base.AddMembers(writer, this.parameterCopies);
            }
        }

        private partial class AccessorBuilder : StateMachineRewriting.StateMachineEmitter
        {
            /// <summary>
            /// Private, so instances come only from Create, which always attaches a body.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private AccessorBuilder(IteratorEmitScope scope, Syntax.ExpressionNode returnType, MemberNames.CacheOptions name) : base(scope, null, returnType, ModifierFlags.ModifierFlags.DEBUGGER_HIDDEN, name, App.Tree.LayoutNode.NodeFlags.Generated | App.Tree.LayoutNode.NodeFlags.Implicit)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static IteratorEmitScope.AccessorBuilder Create(object host, object returnType, object name) => 
                Create(host, returnType, name, null);

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static IteratorEmitScope.AccessorBuilder Create(object host, object returnType, object name, object statement)
            {
                IteratorEmitScope.AccessorBuilder builder = new IteratorEmitScope.AccessorBuilder((IteratorEmitScope) host, (Syntax.ExpressionNode) returnType, (MemberNames.CacheOptions) name);
                object body = statement;
                // A null statement means this method is the one that creates instances, so it gets
                // a fresh AccessorBody. A non-null statement is used as the whole body.
                if (body == null)
                {
                    body = new IteratorEmitScope.AccessorBuilder.AccessorBody((IteratorEmitScope) host, builder);
                }
                builder.Body.AppendChild((CodeModel.CodeNode) body);
                return builder;
            }

            private sealed partial class AccessorBody : CodeModel.CodeNode
            {
                /// <summary>
                /// The scope owning the fields and parameter lists that CanApply reads.
                /// </summary>
                private readonly IteratorEmitScope scope;
                /// <summary>
                /// The method this body belongs to; its zceao9qtbu6() value is passed when the
                /// built expression is resolved.
                /// </summary>
                private readonly StateMachineRewriting.StateMachineEmitter method;
                /// <summary>
                /// Built and resolved in CanApply and emitted in EmitBody, so CanApply must run
                /// first.
                /// </summary>
                private ExpressionModel.Expression2 body;

                [MethodImpl(MethodImplOptions.NoInlining)]
                protected override void CopyTo(TreeCloning.CloneContext context, CodeModel.CodeNode node)
                {
                    // Cloning is not supported for this generated body.
                    throw new NotSupportedException();
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public override bool CanApply(Visitation.EmitContext context)
                {
                    // The expression being built is a new instance of the scope's generated type,
                    // placed at this node's Target.
                    Rewriting.PassthroughNode instanceType = new Rewriting.PassthroughNode(this.scope.kweelg6FpS(), this.Target);
                    List<ExpressionModel.Expression2> list = null;
                    // When C45wA4Mkbf is set, its field is assigned first from the current
                    // instance's value. The capacity counts that entry plus one per parameter.
                    if (this.scope.C45wA4Mkbf != null)
                    {
                        int capacity = (this.scope.kWYwQysWoj != null) ? (this.scope.Members().Count + 1) : 1;
                        list = new List<ExpressionModel.Expression2>(capacity);
                        Scopes.EmitScope.HoistedThis thisParameter = this.scope.C45wA4Mkbf;
                        Components.ComponentBase thisValue = new Components.ComponentBase((Checksums.ChecksumCalculator) thisParameter.Field, this.Target);
                        thisValue.VjNfUrHync = new App.Visiting.PassThroughVisitor(context.GetDocumentRange(), this.Target);
                        list.Add(new MemberInitializers.FieldAssignment(thisParameter.Field.ynqkdDrjl4(), thisValue, this.Target));
                    }
                    // This runs only for GetEnumerator, which exists only when the owner flag is
                    // set, so parameterCopies is non-null and index-parallel to kWYwQysWoj.
                    if (this.scope.kWYwQysWoj != null)
                    {
                        if (list == null)
                        {
                            list = new List<ExpressionModel.Expression2>(this.scope.Members().Count);
                        }
                        for (int index = 0; index < this.scope.kWYwQysWoj.Count; index++)
                        {
                            ParameterBinding.ParameterHandler parameter = this.scope.kWYwQysWoj[index];
                            ParameterBinding.ParameterHandler source = this.scope.parameterCopies[index];
                            // Each new instance's parameter field is filled from this instance's
                            // copy field, or from the original field when no copy exists. For
                            // example, with `this` present and two parameters where the second is
                            // disabled, three assignments result: `this`, param0 from its copy,
                            // and param1 from itself.
                            if (source == null)
                            {
                                source = parameter;
                            }
                            Components.ComponentBase value = new Components.ComponentBase((Checksums.ChecksumCalculator) source.Field, this.Target);
                            value.VjNfUrHync = new App.Visiting.PassThroughVisitor(context.GetDocumentRange(), this.Target);
                            list.Add(new MemberInitializers.FieldAssignment(parameter.Field.ynqkdDrjl4(), value, this.Target));
                        }
                    }
                    // With no assignments, a plain constructor call is used instead of an
                    // initializer list.
                    if (list != null)
                    {
                        this.body = new InitializedCreations.TreeRewriter(instanceType, null, new QueryExpressions.ExpressionList((IList<ExpressionModel.Expression2>) list, this.Target), this.Target);
                    }
                    else
                    {
                        this.body = new CodeWrapping.CallEmitter(instanceType, null, this.Target);
                    }
                    this.body = this.body.TSpy9abYHL(context);
                    // The call to TSpy9abYHL can yield null, and in that case no resolution is
                    // attempted.
                    if (this.body != null)
                    {
                        this.body = BindingSupport.ExpressionBuilder.ResolveWithCache(context, this.body, this.method.zceao9qtbu6(), this.Target);
                    }
                    // Always returns true, whatever the outcome of building the expression.
                    return true;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                protected override void EmitBody(ILWriting.ILWriter writer)
                {
                    // The emitted sequence pushes the state field's address, 0 and -2. When the
                    // compareExchange helper resolves it calls it, then compares the result with
                    // -2.
                    Label createNew = writer.uDvWhPOw7a();
                    writer.W8fWkdmrPt();
                    writer.NQlW8PKqL2(OpCodes.Ldflda, this.scope.GetStateField().LuJkl1YVWf());
                    writer.lsMWEnLGYY(0);
                    writer.lsMWEnLGYY(-2);
                    ModelMethods.AttributeBuilderSource compareExchange = writer.lSmFKBJ91s().fR0457L91DA().InterlockedCompareExchange.Resolve(this.Target);
                    if (compareExchange != null)
                    {
                        writer.RoPW0xsPgn(OpCodes.Call, compareExchange);
                    }
                    writer.lsMWEnLGYY(-2);
                    // If the state was not -2, control jumps to the construction code. If it was,
                    // the preceding instruction sequence is returned immediately without building
                    // a new instance.
                    writer.u2OWRnvA47(OpCodes.Bne_Un_S, createNew);
                    writer.W8fWkdmrPt();
                    writer.STYW2Gyr81(OpCodes.Ret);
                    writer.oS7WuI0jvh(createNew);
                    // The new-instance expression built in CanApply is emitted and its result
                    // returned.
                    this.body.l9saMX5GiAR(writer);
                    writer.STYW2Gyr81(OpCodes.Ret);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public override Reachability.ExpressionNode Transform(Reachability.ExpressionNode node)
                {
                    // The base transform runs for its effects, and its result is replaced by
                    // nr6SHDTRPw().
                    base.Transform(node);
                    return Reachability.ExpressionNode.nr6SHDTRPw();
                }
            }
        }

        private partial class InitializerBuilder : StateMachineRewriting.StateMachineEmitter
        {
            private sealed partial class InitializerBody : CodeModel.CodeNode
            {
                private IteratorMethods.OwnerType owner;

                [MethodImpl(MethodImplOptions.NoInlining)]
                protected override void CopyTo(TreeCloning.CloneContext context, CodeModel.CodeNode node)
                {
                    // Cloning is not supported for this body either.
                    throw new NotSupportedException();
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public override bool CanApply(Visitation.EmitContext context) => 
                    true;

                [MethodImpl(MethodImplOptions.NoInlining)]
                protected override void EmitBody(ILWriting.ILWriter writer)
                {
                    // The writer's IteratorScope is pointed at the owner before the owner emits, so
                    // emission happens with this owner set on the writer.
                    writer.IteratorScope = this.owner;
                    this.owner.EmitDispose(writer);
                }
            }
        }

        private partial class FieldReader : MethodGroups.ExpressionNode
        {
            private readonly GeneratedMethods.MethodBody method;

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override ExpressionModel.Expression2 ResolveParameters(Data.Options.OptionSet options)
            {
                // Before base resolution, this fills the argument list, target type and visitor
                // from the wrapped method. The order matters because the base reads these values.
                this.Candidates = new List<ModelMembers.ArrayNode>(1) { (ModelMembers.ArrayNode) this.method.erJagXtyxlC() };
                this.gQSyyqMeb0 = this.method.ContainingType.kweelg6FpS();
                this.VjNfUrHync = new App.Visiting.PassThroughVisitor(this.gQSyyqMeb0, this.m7vyGV3LWM());
                return base.ResolveParameters(options);
            }
        }

        private partial class FieldWriter : Components.ComponentBase
        {
            private readonly AttributeRecords.AccessorMethod accessor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override ExpressionModel.Expression2 ResolveTarget(Data.Options.OptionSet options)
            {
                // HostLocator comes from the accessor's field, and the node's type is derived from
                // that locator, before base resolution runs.
                this.HostLocator = this.accessor.LuJkl1YVWf();
                this.gQSyyqMeb0 = this.HostLocator.zceao9qtbu6();
                this.VjNfUrHync = new App.Visiting.PassThroughVisitor(this.gQSyyqMeb0, this.m7vyGV3LWM());
                return base.ResolveTarget(options);
            }
        }
    }
}
