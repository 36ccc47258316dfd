/*
 * Builds a sealed delegate-style type from a return type expression and a parameter signature.
 * CanEmitMembers runs first: it declares a two-argument constructor, checks every parameter type
 * and the return type, and creates the invoke method named by ProxyMethodName. Unless OmitsAsyncMethods()
 * is true, it also creates begin and end methods through DefineAsyncMethods. WriteDefinition
 * sends return-value attributes to a lazily created constant writer and gathers declarative
 * security into a dictionary, which ApplyMethodSettings later adds to the builder before marking
 * each generated method as runtime-implemented. ValidateMembers, CompleteBuild,
 * ApplyMethodSettings and the constant writer all read invokeMethod, so they rely on
 * CanEmitMembers having returned true.
 */
namespace Generated.Proxies {
    public class SecuredProxyType : global::Emit.Generated.ProxyTypeBase, IAttributeSource, CustomAttributeSources.ICustomAttributeSource {
        /// <summary>
        /// Expression for the delegate's return type: CanEmitMembers resolves it, and
        /// ApplyMethodSettings reads its Type.
        /// </summary>
        private Syntax.ExpressionNode typeExpression;
        /// <summary>
        /// Parameter list shared by the invoke method; DefineAsyncMethods copies its entries into
        /// the begin and end signatures.
        /// </summary>
        private readonly Signatures.MethodSignature signature;
        /// <summary>
        /// Constructor definition created in CanEmitMembers; ApplyMethodSettings marks its builder
        /// as runtime-implemented.
        /// </summary>
        private AttributeModel.BindingOptions constructorOptions;
        private GeneratedMethods.MethodBody invokeMethod;
        /// <summary>
        /// Null when DefineAsyncMethods did not run or returned early; endInvokeMethod is assigned
        /// in the same pass, so checks of this field cover both.
        /// </summary>
        private GeneratedMethods.MethodBody beginInvokeMethod;
        private GeneratedMethods.MethodBody endInvokeMethod;
        private static readonly string[] AliasNames;
        public static readonly string ProxyMethodName;
        private ExpressionModel.Expression2 handler;
        private ConstantEmit.ConstantAttributeWriter constantWriter;
        /// <summary>
        /// Filled only through the ref argument in WriteDefinition, so it stays null when no
        /// security data arrives.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Security.Permissions.SecurityAction, System.Security.PermissionSet> declarativeSecurity;

        /// <summary>
        /// Returns the resolved return type, not the built type, and is null until typeExpression
        /// has been resolved.
        /// </summary>
        public ModelTypes.TypeInfo GetBuiltType() {
            return typeExpression.Type;
        }

        public ParameterLists.ContextHandle GetParameterList() {
            return signature;
        }

        ParameterLists.ContextHandle IAttributeSource.GetContext() {
            return signature;
        }

        ModelTypes.TypeInfo IAttributeSource.GetOwner() {
            return typeExpression.Type;
        }

        ModelTypes.TypeInfo CustomAttributeSources.ICustomAttributeSource.GetOwner() {
            return typeExpression.Type;
        }

        string CustomAttributeSources.ICustomAttributeSource.Suffix() {
            return GetName();
        }

        public Syntax.ExpressionNode GetTypeBuilder() {
            return typeExpression;
        }

        public override void Accept(App.Visitors.NodeVisitor visitor) {
            visitor.Visit(this);
        }

        public override void WriteDefinition(EmitSupport.EmitContext context, ModelMethods.AttributeBuilderSource source, byte[] data, AttributeEmission.AttributeRegistry registry) {
            // Return-value attributes go to the constant writer, which is tied to the invoke
            // method's builder; this must not run before CanEmitMembers sets invokeMethod.
            if (context.TargetKind == System.AttributeTargets.ReturnValue) {
                GetConstantWriter().WriteDefinition(context, source, data, registry);
                return;
            }
            if (context.ValidateSecurityAttribute()) {
                // Passed by ref so the callee can create or extend the dictionary across several
                // calls.
                context.AddSecurityPermission(source, ref declarativeSecurity);
                return;
            }
            base.WriteDefinition(context, source, data, registry);
        }

        public override System.AttributeTargets GetAttributeTargets() {
            return System.AttributeTargets.Delegate;
        }

        private ConstantEmit.ConstantAttributeWriter GetConstantWriter() {
            // Created once on first use and reused afterwards, so every later write targets the
            // same invoke-method builder.
            return constantWriter ?? (constantWriter = new ConstantEmit.ConstantAttributeWriter(this, invokeMethod.GetMethodBuilder(), irVa6s446EH()));
        }

        protected override bool CanEmitMembers() {
            // The pipeline stage supplies the two constructor parameter types and the extra begin
            // parameter type.
            ModuleCompilation.CoreTypes stage = FindModule().G7lnXCPPq9();
            ParameterDeclarations.Argument[] constructorArguments = new ParameterDeclarations.Argument[] {
                new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(stage.StageNodeA, irVa6s446EH()), Messages.StringTable.XXj41KveaYT(41682), ParameterDeclarations.Argument.BindingKind.NONE, null, irVa6s446EH()),
                new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(stage.StageNodeAa, irVa6s446EH()), Messages.StringTable.XXj41KveaYT(19080), ParameterDeclarations.Argument.BindingKind.NONE, null, irVa6s446EH())
            };
            ModelTypes.TypeInfo[] constructorTypes = new ModelTypes.TypeInfo[] {stage.StageNodeA, stage.StageNodeAa};
            Signatures.MethodSignature constructorSignature = Signatures.MethodSignature.FromArrays(constructorArguments, constructorTypes);
            // The constructor is set up before any parameter or return type check, so it exists
            // even when this method returns false.
            constructorOptions = new AttributeModel.BindingOptions(this, AttributeModel.BindingOptions.bBN4VDSnwgN, ModifierFlags.ModifierFlags.PUBLIC, null, constructorSignature, irVa6s446EH());
            constructorOptions.DefineBuilder();

            Signatures.MethodSignature invokeSignature = signature;
            // A failed modifier binding stops the build before any types are checked.
            if (!invokeSignature.TryBindModifiers(this)) {
                return false;
            }

            ModelTypes.TypeInfo[] parameterTypes = invokeSignature.vDN49BcqYP9();
            // A bad parameter type is reported with code 59 but does not stop the loop or the
            // method, so every bad parameter gets reported and building goes on.
            for (int index = 0; index < parameterTypes.Length; index++) {
                ModelTypes.TypeInfo parameterType = parameterTypes[index];
                if (HasConsistentAccessibility(parameterType)) {
                    continue;
                }
                FindDiagnosticSink().BbP4BXOnDa0(parameterType);
                FindDiagnosticSink().h494BMUOpMm(59, irVa6s446EH(), Messages.StringTable.XXj41KveaYT(73422), parameterType.MapName(), GetName());
            }

            // A null result ends the build without any message from this method.
            ModelTypes.TypeInfo returnType = typeExpression.Resolve(this, false);
            if (returnType == null) {
                return false;
            }
            // An invalid return type is reported with code 58 and, unlike parameters, fails the
            // build.
            if (!HasConsistentAccessibility(returnType)) {
                FindDiagnosticSink().BbP4BXOnDa0(returnType);
                FindDiagnosticSink().t754Bqt9pBo(58, irVa6s446EH(), Messages.StringTable.XXj41KveaYT(38906) + returnType.MapName() + Messages.StringTable.XXj41KveaYT(73600) + GetName() + Messages.StringTable.XXj41KveaYT(29008));
                return false;
            }
            MarkSignatureChecked();
            // The return type is rejected only when both its own check and the option flag hold;
            // ReportBadReturnType receives the reporter for the message.
            if (returnType.IsVoid() && FindModule().GetCompilerSettings().StdLib) {
                MethodDeclarations.DescriptorBase.ReportBadReturnType(irVa6s446EH(), returnType, FindDiagnosticSink());
                return false;
            }

            TypeParameterVariance.Resolver.Resolve(returnType, (VarianceAndAddressFlags.EmitFlags)1, this);
            Rewriting.PassthroughNode returnNode = new Rewriting.PassthroughNode(returnType, irVa6s446EH());
            // Public and virtual, with the return type wrapped as a node and the original
            // signature reused unchanged.
            invokeMethod = new GeneratedMethods.MethodBody(this, (Syntax.ExpressionNode)returnNode, ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.VIRTUAL, new MemberNames.CacheOptions(ProxyMethodName), invokeSignature, (ItemRegistry.ItemCollection)null);
            invokeMethod.DefineBuilder();
            // The returned node is shared so that the end method gets the same return type as the
            // invoke method.
            if (!OmitsAsyncMethods()) {
                DefineAsyncMethods(returnNode);
            }
            return true;
        }

        private void DefineAsyncMethods(Rewriting.PassthroughNode returnNode) {
            WellKnownTypeLookups.LazySymbol asyncResultSymbol = GetCursor().LUD45EsaD0V().IAsyncResultType;
            WellKnownTypeLookups.LazySymbol asyncCallbackSymbol = GetCursor().LUD45EsaD0V().AsyncCallbackType;
            // If either symbol cannot be resolved, no begin or end method exists, and later steps
            // skip them through the null beginInvokeMethod.
            if (!asyncResultSymbol.TryResolve()) {
                return;
            }
            if (!asyncCallbackSymbol.TryResolve()) {
                return;
            }

            Signatures.MethodSignature beginSignature;
            // Each parameter is copied with a fresh type node, its name, its binding kind masked
            // with 6 and a Copy of its YtjaM8i0P6B value when present.
            if (GetParameterList().iqp494qclif() != 0) {
                ParameterDeclarations.Argument[] beginArguments = new ParameterDeclarations.Argument[GetParameterList().iqp494qclif()];
                for (int index = 0; index < beginArguments.Length; index++) {
                    ParameterDeclarations.Argument parameter = signature[index];
                    beginArguments[index] = new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(signature.vDN49BcqYP9()[index], irVa6s446EH()), parameter.NdwaPBBGKFe(), (ParameterDeclarations.Argument.BindingKind)((byte)parameter.y09agIGNjhf() & 6), parameter.YtjaM8i0P6B() == null ? null : parameter.YtjaM8i0P6B().Copy(), irVa6s446EH());
                }
                beginSignature = new Signatures.MethodSignature(beginArguments);
            } else {
                beginSignature = Signatures.MethodSignature.Empty;
            }
            // Two arguments are added to the copied parameters: one typed by the callback symbol
            // and one typed by the stage's StageNodeA. For (int a, ref string b) the begin method
            // therefore has four parameters.
            beginSignature = Signatures.MethodSignature.CreateWithArguments(FindModule(), beginSignature, false, new ParameterDeclarations.Argument[] {
                new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(asyncCallbackSymbol.GetTarget(), irVa6s446EH()), Messages.StringTable.XXj41KveaYT(73676), ParameterDeclarations.Argument.BindingKind.NONE, null, irVa6s446EH()),
                new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(FindModule().G7lnXCPPq9().StageNodeA, irVa6s446EH()), Messages.StringTable.XXj41KveaYT(41682), ParameterDeclarations.Argument.BindingKind.NONE, null, irVa6s446EH())
            }, new ModelTypes.TypeInfo[] {asyncCallbackSymbol.GetTarget(), FindModule().G7lnXCPPq9().StageNodeA});
            // Returns the async-result symbol's type.
            beginInvokeMethod = new GeneratedMethods.MethodBody(this, (Syntax.ExpressionNode)new Rewriting.PassthroughNode(asyncResultSymbol.GetTarget(), irVa6s446EH()), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.VIRTUAL, new MemberNames.CacheOptions(Messages.StringTable.XXj41KveaYT(73696)), beginSignature, (ItemRegistry.ItemCollection)null);
            beginInvokeMethod.DefineBuilder();

            // Only parameters whose binding kind intersects RefOutMask become end parameters; for
            // (int a, ref string b), byRefCount is 1 and only b is kept.
            int byRefCount = 0;
            SignatureParameters.TypeReference[] parameters = GetParameterList().nC649l0R7qc();
            for (int index = 0; index < parameters.Length; index++) {
                if ((((ParameterDeclarations.Argument)(object)parameters[index]).y09agIGNjhf() & ParameterDeclarations.Argument.BindingKind.RefOutMask) != 0) {
                    byRefCount++;
                }
            }

            Signatures.MethodSignature endSignature;
            if (byRefCount > 0) {
                ParameterDeclarations.Argument[] endArguments = new ParameterDeclarations.Argument[byRefCount];
                int position = 0;
                for (int index = 0; index < GetParameterList().nC649l0R7qc().Length; index++) {
                    ParameterDeclarations.Argument parameter = signature[index];
                    if ((parameter.y09agIGNjhf() & ParameterDeclarations.Argument.BindingKind.RefOutMask) == 0) {
                        continue;
                    }
                    // position advances only for kept parameters, so endArguments is filled
                    // densely up to byRefCount.
                    endArguments[position++] = new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(parameter.GetTypeInfo(), irVa6s446EH()), parameter.NdwaPBBGKFe(), (ParameterDeclarations.Argument.BindingKind)((byte)parameter.y09agIGNjhf() & 6), parameter.YtjaM8i0P6B() == null ? null : parameter.YtjaM8i0P6B().Copy(), irVa6s446EH());
                }
                endSignature = new Signatures.MethodSignature(endArguments);
            } else {
                endSignature = Signatures.MethodSignature.Empty;
            }
            // One argument typed by the async-result symbol is added to the kept by-ref
            // parameters.
            endSignature = Signatures.MethodSignature.CreateWithModifier(FindModule(), endSignature, false, new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(asyncResultSymbol.GetTarget(), irVa6s446EH()), Messages.StringTable.XXj41KveaYT(73722), ParameterDeclarations.Argument.BindingKind.NONE, null, irVa6s446EH()), asyncResultSymbol.GetTarget());
            // Shares returnNode with the invoke method, so both return the same type.
            endInvokeMethod = new GeneratedMethods.MethodBody(this, (Syntax.ExpressionNode)returnNode, ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.VIRTUAL, new MemberNames.CacheOptions(Messages.StringTable.XXj41KveaYT(73738)), endSignature, (ItemRegistry.ItemCollection)null);
            endInvokeMethod.DefineBuilder();
        }

        public override void CompleteBuild() {
            // When the bit selected by 16 is set in PendingWork, none of the generated methods are
            // completed.
            if ((PendingWork & (MemberModel.CacheBackend.PendingWorkFlags)16) != 0) {
                return;
            }
            invokeMethod.EmitMethodBody();
            if (beginInvokeMethod == null) {
                return;
            }
            // Begin and end get SetBody(null) before their own EmitMethodBody call; the invoke
            // method gets no such step.
            beginInvokeMethod.SetBody(null);
            endInvokeMethod.SetBody(null);
            beginInvokeMethod.EmitMethodBody();
            endInvokeMethod.EmitMethodBody();
        }

        public override void ApplyMethodSettings() {
            // The base settings are applied first, then the collected declarative security is
            // added to the type builder.
            base.ApplyMethodSettings();
            if (declarativeSecurity != null) {
                foreach (System.Collections.Generic.KeyValuePair<System.Security.Permissions.SecurityAction, System.Security.PermissionSet> entry in declarativeSecurity) {
                    Builder.AddDeclarativeSecurity(entry.Key, entry.Value);
                }
            }

            ModelTypes.TypeInfo type = typeExpression.Type;
            if (type != null) {
                // At most one of these three branches runs, tried in this order; the IsOrContainsDynamic
                // check below is independent of them. Each uses the constant writer's builder,
                // creating the writer if needed.
                if (type.TypeCode() == (FieldDescriptor.FieldTypeCode)17) {
                    GetCursor().e4Y45ycTSXG().ModuleEmitter.ApplyToParameter(GetConstantWriter().CurrentBuilder());
                } else if (type.Fyf4aKG1S52()) {
                    GetCursor().e4Y45ycTSXG().StringEmitter.ApplyParameterAttributes(GetConstantWriter().CurrentBuilder(), type, irVa6s446EH());
                } else if ((object)type is CachedByRefTypeProxies.CachedByRefTypeProxy) {
                    GetCursor().e4Y45ycTSXG().IsReadOnlyAttribute.ApplyToParameter(GetConstantWriter().CurrentBuilder());
                }
                if (type.IsOrContainsDynamic()) {
                    GetCursor().e4Y45ycTSXG().ModuleEmitter.ApplyParameterAttributes(GetConstantWriter().CurrentBuilder(), type, irVa6s446EH());
                }
                ObsoleteTypeChecks.ValueWriter.CheckObsoleteType(this, typeExpression.Type, typeExpression.m7vyGV3LWM());
            }

            // Runtime implementation means the runtime supplies these method bodies, so no IL is
            // emitted for the constructor, invoke, begin or end methods.
            constructorOptions.GetSignature().DefineParametersOnBuilder(this, constructorOptions.ConstructorBuilder);
            constructorOptions.ConstructorBuilder.SetImplementationFlags(System.Reflection.MethodImplAttributes.Runtime);
            signature.EmitParameterTypes(this);
            // The invoke builder is configured with the signature only after EmitParameterTypes
            // has run.
            signature.DefineParametersOnBuilder(this, invokeMethod.GetMethodBuilder());
            invokeMethod.GetMethodBuilder().SetImplementationFlags(System.Reflection.MethodImplAttributes.Runtime);
            // No async methods were defined, so only the constructor and invoke method are
            // configured.
            if (beginInvokeMethod == null) {
                return;
            }
            beginInvokeMethod.GetSignature().DefineParametersOnBuilder(this, beginInvokeMethod.GetMethodBuilder());
            endInvokeMethod.GetSignature().DefineParametersOnBuilder(this, endInvokeMethod.GetMethodBuilder());
            beginInvokeMethod.GetMethodBuilder().SetImplementationFlags(System.Reflection.MethodImplAttributes.Runtime);
            endInvokeMethod.GetMethodBuilder().SetImplementationFlags(System.Reflection.MethodImplAttributes.Runtime);
        }

        protected override ModelTypes.TypeInfo[] GetInterfaces(out Syntax.ExpressionNode enclosing) {
            // The owner always comes from the stage's StageNodeT, and no enclosing expression or
            // types are returned.
            Owner = FindModule().G7lnXCPPq9().StageNodeT;
            enclosing = null;
            return null;
        }

        protected override System.Reflection.TypeAttributes GetTypeAttributes() {
            // Class and Sealed are always added to whatever the base returns.
            return base.GetTypeAttributes() | System.Reflection.TypeAttributes.Class | System.Reflection.TypeAttributes.Sealed;
        }

        public override string[] GetNames() {
            return AliasNames;
        }

        protected override bool ValidateMembers() {
            if (!base.ValidateMembers()) {
                return false;
            }
            signature.VisitAll(this);
            // A failed check reports diagnostic 3002 but still returns true, so it never fails
            // validation.
            if (!invokeMethod.zceao9qtbu6().ojL0dB1h9b()) {
                FindDiagnosticSink().ltw4BFKZkYI(3002, 1, irVa6s446EH(), Messages.StringTable.XXj41KveaYT(73760), GetName());
            }
            return true;
        }

        public static ModelMethods.AttributeBuilderSource ToRuntimeHandle(object target) {
            // Binds target with mode 2, using the field access from Constructor(null).
            return (ModelMethods.AttributeBuilderSource)(object)MemberTables.BindingContext.FindMember(target, MemberFilters.FieldAccess.Constructor(null), (Bindings.BindingMode)2);
        }

        public static ModelMethods.AttributeBuilderSource InvokeNamedMember(object target) {
            // Looks up the member named ProxyMethodName with argument 0, the name the invoke
            // method was created with in CanEmitMembers.
            return (ModelMethods.AttributeBuilderSource)(object)MemberTables.BindingContext.FindMember(target, MemberFilters.FieldAccess.iFc4lgsVNYH(ProxyMethodName, 0, null, null), (Bindings.BindingMode)2);
        }

        public static ParameterLists.ContextHandle GetMemberOwner(object target) {
            return InvokeNamedMember(target).KQba6DhrOSg();
        }

        public static bool AreEquivalent(object context, object left, object right) {
            // Objects are compared by reference here, so identical references always match before
            // any cast is made.
            if (left == right) {
                return true;
            }
            // Under access mode 1, distinct references are never treated as equivalent. The cast
            // requires context to be an OptionSet.
            if (((Data.Options.OptionSet)context).GetCursor().FindModule().GetCompilerSettings().LanguageLevel == (AccessModes.AccessMode)1) {
                return false;
            }
            // Reaching this line means the references differ, so when both types pass ftl4aUBG524
            // the result is false.
            if (((ModelTypes.TypeInfo)left).ftl4aUBG524() && ((ModelTypes.TypeInfo)right).ftl4aUBG524()) {
                return left == right;
            }
            return BindingSupport.ExpressionBuilder.AreEquivalent2(left, right);
        }

        public static string GetNameWithoutSuffix(object target) {
            // Removes every occurrence of the table string from the formatted reference; nothing
            // else is changed.
            return TypeAnalysis.TypeHelpers.FormatReference(target).Replace(Messages.StringTable.XXj41KveaYT(73846), "");
        }

        public ExpressionModel.Expression2 GetHandler() {
            return handler;
        }

        public void SetHandler(ExpressionModel.Expression2 value) {
            handler = value;
        }

        static SecuredProxyType() {
            // The initializer runs before the string table is read for the two aliases and the
            // invoke method name.
            ModuleStartup.Initializer.EnsureInitialized();
            AliasNames = new string[] {Messages.StringTable.XXj41KveaYT(30920), Messages.StringTable.XXj41KveaYT(19036)};
            ProxyMethodName = Messages.StringTable.XXj41KveaYT(40266);
        }

        /// <summary>
        /// A delegate declared in owner: the return type as written, modifiers, name, parameters and
        /// attributes.
        /// </summary>
        public SecuredProxyType(TypeContainers.ArrayType owner, Syntax.ExpressionNode returnType, ModifierFlags.ModifierFlags modifiers, MemberNames.CacheOptions name, Signatures.MethodSignature signature, ItemRegistry.ItemCollection attributes)
            : base(owner, modifiers, name, attributes)
        {
            typeExpression = returnType;
            this.signature = signature;
        }

        public void SOwaoGvhu1h(System.Collections.Generic.List<EntityMerge.MergeProcessor> clauses)
        {
            SetItems(clauses);
        }
    }
}
