/*
 * The module being compiled: the dynamic module its types are emitted into, the assembly it
 * stands for, its root namespace, and the caches of the array, by-ref and pointer type proxies
 * built for it (one proxy per element type, or per element type and rank). Every declaration of
 * the compilation reaches it through FindModule(); it is its own module.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using ArrayTypeProxies;
using ByRefTypeProxies;
using CachedByRefTypeProxies;
using PointerTypeProxies;
using ModelTypes;

namespace ModuleCompilation
{
    public partial class EmitContext : CompilationContexts.Binder, LAGbpMl7ehLMrm3ihES.BindingContext
    {
        private readonly ModuleBuilder moduleBuilder;
        private readonly AssemblyHandles.AssemblyHandle assembly;
        private Emit.Generated.ProxyTypeBase proxyType;
        private AttributeEmission.AttributeRegistry attributes;
        private readonly PredefinedMembers predefinedMembers = new PredefinedMembers();
        private readonly LazyBindings.ServiceHost services = new LazyBindings.ServiceHost();
        private IDictionary<string, string> resourceStrings;
        private GlobalFields globals;
        private readonly Dictionary<string, App.Trees.TreeNode> aliasNamespaces = new Dictionary<string, App.Trees.TreeNode>();
        private readonly App.Trees.TreeNode globalRoot = new App.Trees.TreeNode(Messages.StringTable.Get(6600));
        private readonly List<EmitSupport.EmitContext> moduleAttributes = new List<EmitSupport.EmitContext>();
        private ExpressionRewriting.BinaryExpression.MemberEntry[] liftedOperators;
        private ExpressionRewriting.BinaryExpression.MemberEntry[] defaultElements;

        /// <summary>
        /// The runtime binder's flags enum and its binder class, which dynamic operations call.
        /// </summary>
        public WellKnownTypeLookups.LazySymbol OperatorType;
        public WellKnownTypeLookups.LazySymbol HelperType;
        private readonly List<System.Reflection.Assembly> references = new List<System.Reflection.Assembly>();
        private readonly List<TypeInfo> types = new List<TypeInfo>();
        // The module's namespaces and the referenced types share the global root.
        private NamespaceScopes.LookupScope rootNamespace { get { return globalRoot; } }
        private readonly Dictionary<ArrayTypeProxy.ArrayTypeKey, ArrayTypeProxy> arrayTypes = new Dictionary<ArrayTypeProxy.ArrayTypeKey, ArrayTypeProxy>();
        private readonly Dictionary<TypeInfo, ByRefTypeProxy> byRefTypes = new Dictionary<TypeInfo, ByRefTypeProxy>();
        private readonly Dictionary<TypeInfo, CachedByRefTypeProxy> cachedByRefTypes = new Dictionary<TypeInfo, CachedByRefTypeProxy>();
        private readonly Dictionary<TypeInfo, PointerTypeProxy> pointerTypes = new Dictionary<TypeInfo, PointerTypeProxy>();

        public EmitContext(ModuleBuilder moduleBuilder, AssemblyHandles.AssemblyHandle assembly, Sinks.DiagnosticSink sink)
            : this(moduleBuilder, assembly, sink, new Diagnostics.Reporting.DispatchQueue())
        {
        }

        /// <summary>
        /// The module of a compilation run with the given settings (the compile command's).
        /// </summary>
        public EmitContext(ModuleBuilder moduleBuilder, AssemblyHandles.AssemblyHandle assembly, Sinks.DiagnosticSink sink, Diagnostics.Reporting.DispatchQueue settings)
            : base(sink, settings)
        {
            this.moduleBuilder = moduleBuilder;
            this.assembly = assembly;
            module = this;
            aliasNamespaces[globalRoot.GetLabel()] = globalRoot;
        }

        public EmitContext GetCompilationContext()
        {
            return this;
        }

        /// <summary>
        /// Attributes declared with the module target go on the module builder.
        /// </summary>
        public override System.AttributeTargets GetAttributeTargets()
        {
            return System.AttributeTargets.Module;
        }

        public override void WriteDefinition(EmitSupport.EmitContext attribute, ModelMethods.AttributeBuilderSource constructor, byte[] data, AttributeEmission.AttributeRegistry registry)
        {
            moduleBuilder.SetCustomAttribute(constructor.GetConstructor(), data);
        }

        public ModuleBuilder GetModuleBuilder()
        {
            return moduleBuilder;
        }

        /// <summary>
        /// The assembly being compiled.
        /// </summary>
        public AssemblyHandles.AssemblyHandle GetCompiledAssembly()
        {
            return assembly;
        }

        /// <summary>
        /// The compiled assembly as the emitters see it: the module answers for it (core types).
        /// </summary>
        public EmitContext GetAssembly()
        {
            return this;
        }

        public CoreTypes GetBuiltinTypes()
        {
            return G7lnXCPPq9();
        }

        /// <summary>
        /// The global namespace, root of the namespaces declared in the module.
        /// </summary>
        public NamespaceScopes.LookupScope GetGlobalNamespace()
        {
            return rootNamespace;
        }

        /// <summary>
        /// The module's type system; the module itself answers GetCoreTypes().
        /// </summary>
        public EmitContext GetTypeSystem()
        {
            return this;
        }

        /// <summary>
        /// The module's own type, which compiler-made members (lambda bodies with no other home)
        /// are put on; set when that type is declared.
        /// </summary>
        public Emit.Generated.ProxyTypeBase GetProxyType()
        {
            return proxyType;
        }

        public CoreTypes GetKnownTypes()
        {
            return G7lnXCPPq9();
        }

        public CoreTypes GetWellKnownTypes()
        {
            return G7lnXCPPq9();
        }

        public EmitContext GetCompilation()
        {
            return this;
        }

        public CompilerSettings GetOptions()
        {
            return GetCompilerSettings();
        }

        public Diagnostics.Reporting.DispatchQueue GetSettings()
        {
            return GetCompilerSettings();
        }

        /// <summary>
        /// The predefined attributes the compiler writes itself (module, debuggable, decimal
        /// constant...); set once the core library is imported.
        /// </summary>
        public AttributeEmission.AttributeRegistry e4Y45ycTSXG()
        {
            return attributes;
        }

        public void CreatePredefinedAttributes()
        {
            attributes = new AttributeEmission.AttributeRegistry(this);
        }

        public AttributeEmission.AttributeRegistry GetPredefinedAttributes()
        {
            return attributes;
        }

        /// <summary>
        /// Adds the assemblies the compiled code references.
        /// </summary>
        public void AddReferencedAssemblies(List<System.Reflection.Assembly> assemblies)
        {
            references.AddRange(assemblies);
        }

        public void AddAssemblyReferences(List<System.Reflection.Assembly> assemblies)
        {
            AddReferencedAssemblies(assemblies);
        }

        public List<System.Reflection.Assembly> GetReferencedAssemblies()
        {
            return references;
        }

        /// <summary>
        /// Records a type declared in the module.
        /// </summary>
        public void Register(TypeInfo type)
        {
            types.Add(type);
        }

        public void RegisterType(TypeInfo type)
        {
            Register(type);
        }

        public List<TypeInfo> GetTypes()
        {
            return types;
        }

        public EmitContext GetCompiler()
        {
            return this;
        }

        public EmitContext GetModule()
        {
            return this;
        }

        /// <summary>
        /// The scope lookups and reports of the compilation run in: the module answers for it
        /// (its pipeline stage, its diagnostic sink, its settings).
        /// </summary>
        public EmitContext GetScope()
        {
            return this;
        }

        public EmitContext GetEnvironment()
        {
            return this;
        }

        public EmitContext GetCurrentModule()
        {
            return this;
        }

        /// <summary>
        /// The well-known types as the pipeline stage holds them (the stage is the module's
        /// core-types table).
        /// </summary>
        public Pipeline.Stages.PipelineStage GetStage()
        {
            return (Pipeline.Stages.PipelineStage)G7lnXCPPq9();
        }

        public CoreTypes Types
        {
            get { return G7lnXCPPq9(); }
        }

        public CoreTypes CoreTypes
        {
            get { return G7lnXCPPq9(); }
        }

        public Sinks.DiagnosticSink GetDiagnosticSink()
        {
            return O2unWMou62();
        }

        /// <summary>
        /// The settings the current body is checked with (its access mode).
        /// </summary>
        public CompilerSettings GetFrame()
        {
            return GetCompilerSettings();
        }

        /// <summary>
        /// True once the module has declared types.
        /// </summary>
        public new bool HasChildren()
        {
            return types.Count > 0;
        }

        /// <summary>
        /// The module's own type, which compiler-made members (closures, cached delegates) go on.
        /// </summary>
        public Emit.Generated.ProxyTypeBase GetClosureType()
        {
            return proxyType;
        }

        public Emit.Generated.ProxyTypeBase GetHelperType()
        {
            return proxyType;
        }

        /// <summary>
        /// The assembly the module belongs to: two declarations share it when their roots match.
        /// </summary>
        public AssemblyHandles.AssemblyHandle GetRoot()
        {
            return assembly;
        }

        public AttributeEmission.AttributeRegistry GetWellKnownAttributes()
        {
            return attributes;
        }

        public new AttributeEmission.AttributeRegistry GetRegistry()
        {
            return attributes;
        }

        /// <summary>
        /// The well-known types that may be missing from the core library (lazy symbols).
        /// </summary>
        public CoreTypes LUD45EsaD0V()
        {
            return G7lnXCPPq9();
        }

        public CoreTypes GetTypeRegistry()
        {
            return G7lnXCPPq9();
        }

        public TypeInfo FunctionType
        {
            get { return G7lnXCPPq9().FunctionType; }
        }

        public TypeInfo ObjectType
        {
            get { return G7lnXCPPq9().Object; }
        }

        public TypeInfo DynamicType
        {
            get { return G7lnXCPPq9().DynamicType; }
        }

        /// <summary>
        /// The core-library members the compiler uses itself.
        /// </summary>
        public PredefinedMembers fR0457L91DA()
        {
            return predefinedMembers;
        }

        public PredefinedMembers GetPredefined()
        {
            return predefinedMembers;
        }

        public PredefinedMembers Builtins
        {
            get { return predefinedMembers; }
        }

        public EmitContext GetContext()
        {
            return this;
        }

        public PredefinedMembers GetOperators()
        {
            return predefinedMembers;
        }

        /// <summary>
        /// The lifted equality operators of the numeric types (built once).
        /// </summary>
        public ExpressionRewriting.BinaryExpression.MemberEntry[] LiftedOperators
        {
            get
            {
                if (liftedOperators == null)
                    liftedOperators = ExpressionRewriting.BinaryExpression.BuildMemberEntries(this);
                return liftedOperators;
            }
        }

        /// <summary>
        /// The pointer arithmetic operators, tried last (built once).
        /// </summary>
        public ExpressionRewriting.BinaryExpression.MemberEntry[] DefaultElements
        {
            get
            {
                if (defaultElements == null)
                    defaultElements = ExpressionRewriting.BinaryExpression.BuildOperatorRules(GetStage());
                return defaultElements;
            }
        }

        /// <summary>
        /// The arithmetic operators of an enum type: enum + underlying, underlying + enum,
        /// enum - underlying, enum - enum (giving the underlying type); all over Nullable when
        /// lifted (a lifted lookup may be given the nullable enum type, which is unwrapped first).
        /// </summary>
        public ExpressionRewriting.BinaryExpression.MemberEntry[] LookupOperator(TypeInfo enumType, bool lifted)
        {
            if (lifted && enumType.IsNullable())
            {
                enumType = enumType.GetTypeArguments()[0];
            }
            TypeInfo underlying = enumType.GetElementType();
            if (lifted)
            {
                TypeInfo nullable = G7lnXCPPq9().GetNullableType();
                enumType = nullable.MakeGenericType(this, new TypeInfo[] { enumType });
                underlying = nullable.MakeGenericType(this, new TypeInfo[] { underlying });
            }
            return new ExpressionRewriting.BinaryExpression.MemberEntry[]
            {
                new ExpressionRewriting.BinaryExpression.MemberEntry(enumType, underlying, ExpressionRewriting.BinaryExpression.BinaryOperator.AdditionMask, enumType),
                new ExpressionRewriting.BinaryExpression.MemberEntry(underlying, enumType, ExpressionRewriting.BinaryExpression.BinaryOperator.AdditionMask, enumType),
                new ExpressionRewriting.BinaryExpression.MemberEntry(enumType, underlying, ExpressionRewriting.BinaryExpression.BinaryOperator.SubtractionMask, enumType),
                new ExpressionRewriting.BinaryExpression.MemberEntry(enumType, enumType, ExpressionRewriting.BinaryExpression.BinaryOperator.SubtractionMask, underlying)
            };
        }

        /// <summary>
        /// A name looked up at module level (the end of every lookup chain): a type of the
        /// global namespace with that name and arity, else (without type arguments) a namespace
        /// in it, or null.
        /// </summary>
        public Syntax.ExpressionNode FindMember(string name, int arity, Lookup.BindingKind kind, Context.SourceLocation location)
        {
            return rootNamespace.LookupTypeOrNamespace(this, name, arity, kind, location);
        }

        public override Syntax.ExpressionNode EvaluateQuery(string name, int arity, Lookup.BindingKind kind, Context.SourceLocation location)
        {
            return FindMember(name, arity, kind, location);
        }

        public Syntax.ExpressionNode LookupType(string name)
        {
            return FindMember(name, 0, Lookup.BindingKind.Default, Context.SourceLocation.gtw43pt4v0B);
        }

        /// <summary>
        /// The async method builder members state machines call.
        /// </summary>
        internal LazyBindings.ServiceHost GetServices()
        {
            return services;
        }

        /// <summary>
        /// The substitution table for type names written into resources, or null when none is
        /// set.
        /// </summary>
        public IDictionary<string, string> GetResourceStrings()
        {
            return resourceStrings;
        }

        /// <summary>
        /// The variables of the interactive session the module is compiled for; null outside one.
        /// </summary>
        public GlobalFields GetGlobals()
        {
            return globals;
        }

        /// <summary>
        /// The predefined attributes, as the dynamic type check reads them.
        /// </summary>
        public AttributeEmission.AttributeRegistry GetRuntime()
        {
            return attributes;
        }

        /// <summary>
        /// The well-known types as the tuple syntax reads them (Parameters: the tuple types).
        /// </summary>
        public CoreTypes CurrentScope()
        {
            return G7lnXCPPq9();
        }

        /// <summary>
        /// IDisposable.Dispose, which using statements and query joins call on release.
        /// </summary>
        public PredefinedMember<ModelMethods.AttributeBuilderSource> Registry
        {
            get { return predefinedMembers.Dispose; }
        }

        /// <summary>
        /// Takes over an assembly or module attribute written in a namespace: it is resolved in
        /// that namespace's scope and emitted with the module's attributes.
        /// </summary>
        public void Register(EmitSupport.EmitContext attribute, Hosting.BindingScope scope)
        {
            attribute.AttachTo(scope);
            moduleAttributes.Add(attribute);
        }

        public List<EmitSupport.EmitContext> GetAttributes()
        {
            return moduleAttributes;
        }

        /// <summary>
        /// The root namespace of the references given under an extern alias, or null when no
        /// reference was given that alias.
        /// </summary>
        public App.Trees.TreeNode GetExternAliasNamespace(string alias)
        {
            App.Trees.TreeNode root;
            return aliasNamespaces.TryGetValue(alias, out root) ? root : null;
        }

        /// <summary>
        /// The global root (alias global) over the root namespaces of the references: a name that
        /// is not found is looked up in each of them to suggest the namespaces that hold it.
        /// </summary>
        public App.Trees.TreeNode GetSuggester()
        {
            return globalRoot;
        }

        internal Dictionary<ArrayTypeProxy.ArrayTypeKey, ArrayTypeProxy> ArrayTypes()
        {
            return arrayTypes;
        }

        internal Dictionary<TypeInfo, ByRefTypeProxy> ByRefTypes()
        {
            return byRefTypes;
        }

        internal Dictionary<TypeInfo, CachedByRefTypeProxy> CachedByRefTypes()
        {
            return cachedByRefTypes;
        }

        internal Dictionary<TypeInfo, PointerTypeProxy> PointerTypes()
        {
            return pointerTypes;
        }

        /// <summary>
        /// The global root the references are imported under.
        /// </summary>
        public App.Trees.TreeNode GetRootNode()
        {
            return globalRoot;
        }

        /// <summary>
        /// Takes over the attributes written at the top of a namespace part (the assembly and module
        /// attributes; null when none were written).
        /// </summary>
        public void Register(ItemRegistry.ItemCollection items, Hosting.BindingScope scope)
        {
            if (items == null)
                return;
            foreach (EmitSupport.EmitContext attribute in items.Items)
                Register(attribute, scope);
        }
    }
}
