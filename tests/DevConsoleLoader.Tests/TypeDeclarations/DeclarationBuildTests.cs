// Enum, delegate and class declarations as the parser builds them (Emission.ProxyType with its
// EnumMemberDeclarations.ProxyBuilder members, Generated.Proxies.SecuredProxyType over a parameter list,
// Reporting.ReportSink with its base list), taken through the compile command's stages after
// parsing and loaded from the saved assembly.
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using CommandRunner;
using Diagnostics.Reporting;
using Xunit;
using Argument = ParameterDeclarations.Argument;

namespace DevConsoleLoader.Tests.TypeDeclarations
{
    /// <summary>
    /// Builds declaration trees by hand in the shape the parser produces, then checks the emitted
    /// types by reflection. The constructor sets up a dynamic assembly and module, registers
    /// references and attaches one source-file node, and each test adds its declarations to that
    /// node. Build then runs the compile command over the module, saves the assembly and loads the
    /// saved bytes back. xUnit makes a new instance for each test, so each test gets its own
    /// assembly name in a shared temp directory. Declarations must be complete before Build, which
    /// runs once per test because it saves the assembly.
    /// </summary>
    public class DeclarationBuildTests
    {
        /// <summary>
        /// One directory is shared by every test; the per-instance assembly name keeps their saved
        /// files apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "C6Declarations");
        readonly string name = "D" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The same binder gives the module its report and drives CommandExecutor in Build, so both
        /// stages share one report.
        /// </summary>
        readonly CommandRunner.Binder binder = new CommandRunner.Binder(new DispatchQueue(), new DiagnosticPrinters.RewriterBase(new StringWriter()));
        readonly AssemblyBuilder assembly;
        readonly ModuleCompilation.EmitContext module;
        readonly AssemblyResolution.AssemblyResolver resolver;
        readonly DocumentTree.ResourceNode file;

        public DeclarationBuildTests()
        {
            Directory.CreateDirectory(dir);
            // RunAndSave with a directory lets the builder be both run and saved to disk, which
            // Build relies on.
            assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.RunAndSave, dir);
            // The module file name, name plus ".dll", matches the output path that Build reads
            // back.
            module = new ModuleCompilation.EmitContext(assembly.DefineDynamicModule(name, name + ".dll"), new AssemblyHandles.AssemblyHandle(assembly), binder.GetReport(), new DispatchQueue());
            resolver = new AssemblyResolution.AssemblyResolver(module, new string[0]);
            // References are registered before any test imports a type through the resolver's
            // loader in TypeOf.
            resolver.RegisterReferences(module);
            // Every declared type in these tests hangs off this one file node, which is itself a
            // member of the module.
            file = new DocumentTree.ResourceNode(module, "a.cs");
            module.AddMember(file);
        }

        /// <summary>
        /// Wraps an imported runtime type in a node that can stand wherever a parsed type
        /// expression would, with no source location.
        /// </summary>
        Syntax.ExpressionNode TypeOf(Type type)
        {
            return new Rewriting.PassthroughNode(resolver.GetLoader().ImportType(type), Context.SourceLocation.Null);
        }

        /// <summary>
        /// Fails the test if the build reports failure, then reflects over the assembly loaded from
        /// the saved bytes, so checks see what was written to disk; a missing type name gives null.
        /// </summary>
        Type Build(string type)
        {
            string output = Path.Combine(dir, name + ".dll");
            Assert.True(new CommandExecutor(binder).Build(module, assembly, output));
            return Assembly.Load(File.ReadAllBytes(output)).GetType(type);
        }

        // enum E : byte { A = 7, B, C }: the members take the enum's type as they are made, the
        // written value converts to the underlying type, and each value is written into its field.
        [Fact]
        public void EnumMembersGetTheirValues()
        {
            // The byte underlying type is given as an imported type expression, not a name to
            // resolve.
            Emission.ProxyType declared = new Emission.ProxyType(file, TypeOf(typeof(byte)), ModifierFlags.ModifierFlags.PUBLIC, new MemberNames.CacheOptions("E"), null);
            file.AddDeclaredType(declared);
            foreach (string member in new[] { "A", "B", "C" })
            {
                EnumMemberDeclarations.ProxyBuilder builder = new EnumMemberDeclarations.ProxyBuilder(declared, new MemberNames.CacheOptions(member), null);
                // Only A gets a written value; B and C get none, so they follow as 8 and 9 after
                // A's 7.
                if (member == "A")
                    builder.SetInitialValue(new Naming.NamedReference(builder, new IntLiteralNodes.IntLiteralNode(module.GetStage(), 7, Context.SourceLocation.Null), Context.SourceLocation.Null));
                // Each member is handed to the enum through ValidateField after it is built.
                declared.ValidateField(builder);
            }
            Type type = Build("E");
            Assert.True(type.IsEnum);
            Assert.Equal(typeof(byte), Enum.GetUnderlyingType(type));
            // GetRawConstantValue returns the stored literal boxed as the underlying type, so the
            // expected values must be bytes; a boxed int 7 would not compare equal.
            Assert.Equal(new object[] { (byte)7, (byte)8, (byte)9 }, Array.ConvertAll(new[] { "A", "B", "C" }, member => type.GetField(member).GetRawConstantValue()));
        }

        // delegate int D(int x, ref int y): its methods are runtime-implemented, and the ref
        // parameter is by reference in Invoke, BeginInvoke and EndInvoke.
        [Fact]
        public void DelegateMethodsAreRuntimeAndTakeRefByReference()
        {
            // x is passed by value and y by REF, so only y should turn into int& in the emitted
            // methods.
            Signatures.MethodSignature parameters = new Signatures.MethodSignature(new Argument[] {
                new Argument(TypeOf(typeof(int)), "x", Argument.BindingKind.NONE, null, Context.SourceLocation.Null),
                new Argument(TypeOf(typeof(int)), "y", Argument.BindingKind.REF, null, Context.SourceLocation.Null) });
            Generated.Proxies.SecuredProxyType declared = new Generated.Proxies.SecuredProxyType(file, TypeOf(typeof(int)), ModifierFlags.ModifierFlags.PUBLIC, new MemberNames.CacheOptions("D"), parameters, null);
            // The parameter list resolves its members against the delegate before the delegate
            // joins the file.
            parameters.ResolveMembers(declared);
            file.AddDeclaredType(declared);
            // Public, instance and DeclaredOnly leave out the constructor and inherited members,
            // so the count of 3 is Invoke, BeginInvoke and EndInvoke.
            MethodInfo[] methods = Build("D").GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            Assert.Equal(3, methods.Length);
            foreach (MethodInfo method in methods)
            {
                Assert.Equal(MethodImplAttributes.Runtime, method.GetMethodImplementationFlags());
                // EndInvoke also carries the ref parameter, which is why the check holds for all
                // three methods.
                Assert.Contains(method.GetParameters(), parameter => parameter.Name == "y" && parameter.ParameterType == typeof(int).MakeByRefType());
            }
        }

        /// <summary>
        /// PUBLIC is always OR'd in; a null base leaves the base list empty, otherwise the base
        /// goes in as a one-element list.
        /// </summary>
        Reporting.ReportSink Class(string name, Syntax.ExpressionNode baseType, ModifierFlags.ModifierFlags modifiers = 0)
        {
            Reporting.ReportSink declared = new Reporting.ReportSink(file, new MemberNames.CacheOptions(name), ModifierFlags.ModifierFlags.PUBLIC | modifiers, null);
            if (baseType != null)
                declared.ursaoWikHEO(new System.Collections.Generic.List<Syntax.ExpressionNode> { baseType });
            file.AddDeclaredType(declared);
            return declared;
        }

        /// <summary>
        /// Makes a parameterless public method whose body is a single return of the given value.
        /// </summary>
        void Method(Reporting.ReportSink owner, string name, Type returnType, ModifierFlags.ModifierFlags modifiers, ExpressionModel.Expression2 value)
        {
            GeneratedMethods.MethodBody method = new GeneratedMethods.MethodBody(owner, TypeOf(returnType), ModifierFlags.ModifierFlags.PUBLIC | modifiers, new MemberNames.CacheOptions(name), Signatures.MethodSignature.Empty, null);
            method.GetBody().AppendChild(new ReturnStatements.EmitterBlockBase(value, Context.SourceLocation.Null));
            owner.AddMember(method);
        }

        // abstract class A { virtual int V() => 1; }  class B : A { override int V() => 2; }
        // class C : ICloneable { object Clone() => new B(); }: the bases are taken from the list,
        // and the classes without a constructor make a default one that new finds.
        [Fact]
        public void ClassesTakeTheirBasesAndADefaultConstructor()
        {
            Reporting.ReportSink a = Class("A", null, ModifierFlags.ModifierFlags.ABSTRACT);
            Method(a, "V", typeof(int), ModifierFlags.ModifierFlags.VIRTUAL, new Int32Literals.Int32Constant(module.GetStage(), 1, Context.SourceLocation.Null));
            // B's base is given through a.Parent in a passthrough node, not by name.
            Reporting.ReportSink b = Class("B", new Rewriting.PassthroughNode(a.Parent, Context.SourceLocation.Null));
            Method(b, "V", typeof(int), ModifierFlags.ModifierFlags.OVERRIDE, new Int32Literals.Int32Constant(module.GetStage(), 2, Context.SourceLocation.Null));
            // C's Clone constructs B through a call with no arguments, so B must have gained a
            // default constructor.
            Method(Class("C", TypeOf(typeof(ICloneable))), "Clone", typeof(object), 0, new CodeWrapping.CallEmitter(new Rewriting.PassthroughNode(b.Parent, Context.SourceLocation.Null), null, Context.SourceLocation.Null));
            Type type = Build("C");
            // Needs C's default constructor, then B's inside Clone.
            object made = ((ICloneable)Activator.CreateInstance(type)).Clone();
            Assert.Equal("A", made.GetType().BaseType.Name);
            Assert.True(made.GetType().BaseType.IsAbstract);
            // Invoking A's V on a B dispatches virtually to B's override, giving 2 rather than A's
            // 1.
            Assert.Equal(2, made.GetType().BaseType.GetMethod("V").Invoke(made, null));
        }

        // class K { public const decimal M = 1.5m; public K() { } }: the declared constructor gets
        // its body, and the static constructor made for the decimal constant sets its field.
        [Fact]
        public void ConstructorBodiesAndStaticInitializersAreWritten()
        {
            Reporting.ReportSink declared = Class("K", null);
            // The explicitly declared constructor takes an empty signature and gets its body
            // through SetBody.
            AttributeModel.BindingOptions constructor = new AttributeModel.BindingOptions(declared, AttributeModel.BindingOptions.ConstructorName, ModifierFlags.ModifierFlags.PUBLIC, null, Signatures.MethodSignature.Empty, Context.SourceLocation.Null);
            constructor.SetBody(new Targets.AttributeTarget(declared, Signatures.MethodSignature.Empty, Context.SourceLocation.Null, 0));
            declared.AddMember(constructor);
            // A decimal constant has no metadata literal form, so its value must be set by code in
            // a static constructor; the test reads it with GetValue, not GetRawConstantValue.
            DynamicEmit.ProxyTypeEmitter constant = new DynamicEmit.ProxyTypeEmitter(declared, TypeOf(typeof(decimal)), ModifierFlags.ModifierFlags.PUBLIC, new MemberNames.CacheOptions("M"), null);
            constant.SetInitializer(new IL.Constants.DecimalConstant(module.GetStage(), 1.5m, Context.SourceLocation.Null));
            declared.AddMember(constant);
            Type type = Build("K");
            // Succeeds only if the declared public constructor was emitted with a body.
            Assert.NotNull(Activator.CreateInstance(type));
            Assert.Equal(1.5m, type.GetField("M").GetValue(null));
        }

        /// <summary>
        /// Returns a set holding one type parameter with the given name.
        /// </summary>
        static TypeEmit.TypeParameterSet TypeParameters(string name)
        {
            TypeEmit.TypeParameterSet parameters = new TypeEmit.TypeParameterSet();
            parameters.Add(new TypeParameterDeclarations.CallNode(new MemberNames.CacheOptions(name), null, null));
            return parameters;
        }

        /// <summary>
        /// Builds an unresolved name, left for the build to look up in the scope where the node is
        /// used.
        /// </summary>
        static ExpressionModel.Expression2 Name(string name)
        {
            return new Resolvers.ScopedResolver(name, Context.SourceLocation.Null);
        }

        // class G<T> { public T Id(T x) { return x; } public static U Pass<U>(U u) { return u; } }:
        // the type parameters become generic parameters of the type and of the method, and their
        // names (and the parameters') are found in the signature and the body.
        [Fact]
        public void GenericTypesAndMethodsTakeTheirTypeParameters()
        {
            // Giving the name a type parameter set makes G generic, so its metadata name becomes
            // G`1.
            Reporting.ReportSink declared = new Reporting.ReportSink(file, new MemberNames.CacheOptions("G", TypeParameters("T"), Context.SourceLocation.Null), ModifierFlags.ModifierFlags.PUBLIC, null);
            file.AddDeclaredType(declared);
            foreach (string[] names in new[] { new[] { "Id", "T", "x" }, new[] { "Pass", "U", "u" } })
            {
                Signatures.MethodSignature parameters = new Signatures.MethodSignature(new Argument[] { new Argument((Syntax.ExpressionNode)Name(names[1]), names[2], Argument.BindingKind.NONE, null, Context.SourceLocation.Null) });
                // Id uses the class's T and is an instance method; Pass declares its own U and is
                // static, both chosen by whether names[1] is "U".
                GeneratedMethods.MethodBody method = new GeneratedMethods.MethodBody(declared, (Syntax.ExpressionNode)Name(names[1]), ModifierFlags.ModifierFlags.PUBLIC | (names[1] == "U" ? ModifierFlags.ModifierFlags.STATIC : 0), new MemberNames.CacheOptions(names[0], names[1] == "U" ? TypeParameters("U") : null, Context.SourceLocation.Null), parameters, null);
                method.GetBody().AppendChild(new ReturnStatements.EmitterBlockBase(Name(names[2]), Context.SourceLocation.Null));
                declared.AddMember(method);
            }
            // Closes G over string, so Id takes and returns a string.
            Type type = Build("G`1").MakeGenericType(typeof(string));
            Assert.Equal("s", type.GetMethod("Id").Invoke(Activator.CreateInstance(type), new object[] { "s" }));
            // Pass is closed over int here; 5 in gives 5 out only if U was bound in both the
            // signature and the body.
            Assert.Equal(5, type.GetMethod("Pass").MakeGenericMethod(typeof(int)).Invoke(null, new object[] { 5 }));
        }

        // The REPL's wrapper as the parser declares it (StackMachine.DefineTypeMembers): a class
        // with a public static method taking the result by reference; the body's assignment to
        // that parameter reaches the caller.
        [Fact]
        public void ReplWrapperMethodStoresThroughItsRefParameter()
        {
            Reporting.ReportSink wrapper = Class("W", null);
            Signatures.MethodSignature parameters = new Signatures.MethodSignature(new Argument[] { new Argument(TypeOf(typeof(object)), "result", Argument.BindingKind.REF, null, Context.SourceLocation.Null) });
            // This node takes no name of its own; the method is later found under "W", the name of
            // its class, and returns the module's built-in void type.
            Scripting.Runtime.MemberScope method = new Scripting.Runtime.MemberScope(wrapper, new Rewriting.PassthroughNode(module.GetBuiltinTypes().VoidType, Context.SourceLocation.Null), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.STATIC, parameters);
            wrapper.AddMember(method);
            // The body is built on the module with the same parameter list, so "result" can
            // resolve to the ref parameter.
            Targets.AttributeTarget body = new Targets.AttributeTarget(module, parameters, Context.SourceLocation.Null, 0);
            // This statement on "result" with 9 is the one whose effect the test checks through
            // the caller's argument.
            body.AppendChild(new Wrappers.ValueWrapper(new Indexing.IndexNode(Name("result"), new Int32Literals.Int32Constant(module.GetStage(), 9, Context.SourceLocation.Null))));
            // The body is attached only after the method has joined the class.
            method.Complete(body);
            // Reflection copies a ref parameter's final value back into the arguments array, so
            // after Invoke slot 0 should hold a boxed 9.
            object[] arguments = { null };
            Build("W").GetMethod("W").Invoke(null, arguments);
            Assert.Equal(9, arguments[0]);
        }

        // enum E { A, B }  class K { const int I = 5; static E GetE() => E.B; static int GetI() => K.I; }:
        // the declared types are found by name in their namespace, and their constants by name
        // in them, each use being the constant's value.
        [Fact]
        public void DeclaredTypesAndConstantsAreFoundByName()
        {
            // No underlying type is given, so the enum keeps the default int, which the unboxing
            // cast in the GetE check relies on.
            Emission.ProxyType declared = new Emission.ProxyType(file, null, ModifierFlags.ModifierFlags.PUBLIC, new MemberNames.CacheOptions("E"), null);
            file.AddDeclaredType(declared);
            foreach (string member in new[] { "A", "B" })
                declared.ValidateField(new EnumMemberDeclarations.ProxyBuilder(declared, new MemberNames.CacheOptions(member), null));
            Reporting.ReportSink holder = Class("K", null);
            DynamicEmit.ProxyTypeEmitter constant = new DynamicEmit.ProxyTypeEmitter(holder, TypeOf(typeof(int)), ModifierFlags.ModifierFlags.PUBLIC, new MemberNames.CacheOptions("I"), null);
            constant.SetInitializer(new IntLiteralNodes.IntLiteralNode(module.GetStage(), 5, Context.SourceLocation.Null));
            holder.AddMember(constant);
            foreach (string[] names in new[] { new[] { "GetE", "E", "B" }, new[] { "GetI", "K", "I" } })
            {
                // GetE's return type is the enum found by the name "E"; GetI returns an imported
                // int.
                GeneratedMethods.MethodBody method = new GeneratedMethods.MethodBody(holder, names[1] == "E" ? (Syntax.ExpressionNode)Name("E") : TypeOf(typeof(int)), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.STATIC, new MemberNames.CacheOptions(names[0]), Signatures.MethodSignature.Empty, null);
                // Each body returns the member named by names[2], reached through the type named
                // by names[1].
                method.GetBody().AppendChild(new ReturnStatements.EmitterBlockBase(new ConditionalNodes.ConditionalNode(Name(names[1]), names[2], Context.SourceLocation.Null), Context.SourceLocation.Null));
                holder.AddMember(method);
            }
            Type type = Build("K");
            // E.B is 1; the boxed enum unboxes directly to its int underlying type.
            Assert.Equal(1, (int)type.GetMethod("GetE").Invoke(null, null));
            Assert.Equal(5, type.GetMethod("GetI").Invoke(null, null));
        }

        // class O { class In { } static object Make() => new In(); }  abstract class A { abstract int V(); }
        // class B : A, ICloneable { override int V() => 8; object ICloneable.Clone() => 4; int W() => V(); }
        [Fact]
        public void NestedTypesOverridesAndExplicitImplementationsAreBound()
        {
            Reporting.ReportSink outer = Class("O", null);
            // In is declared inside O, with O as its parent, so its full name uses the nested
            // form.
            outer.AddDeclaredType(new Reporting.ReportSink(outer, new MemberNames.CacheOptions("In"), ModifierFlags.ModifierFlags.PUBLIC, null));
            // Make refers to In by its simple name from inside O.
            Method(outer, "Make", typeof(object), ModifierFlags.ModifierFlags.STATIC, new CodeWrapping.CallEmitter(Name("In"), null, Context.SourceLocation.Null));
            Reporting.ReportSink a = Class("A", null, ModifierFlags.ModifierFlags.ABSTRACT);
            GeneratedMethods.MethodBody abstractV = new GeneratedMethods.MethodBody(a, TypeOf(typeof(int)), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.ABSTRACT, new MemberNames.CacheOptions("V"), Signatures.MethodSignature.Empty, null);
            // The body is cleared so the abstract V is emitted without one.
            abstractV.SetBody(null);
            a.AddMember(abstractV);
            Reporting.ReportSink b = Class("B", (Syntax.ExpressionNode)Name("A"));
            // ICloneable is added to B's bases after creation, next to A, which was given by name.
            b.GetDeclaredBases().Add(TypeOf(typeof(ICloneable)));
            Method(b, "V", typeof(int), ModifierFlags.ModifierFlags.OVERRIDE, new Int32Literals.Int32Constant(module.GetStage(), 8, Context.SourceLocation.Null));
            // W calls V by name with an empty argument list; on a B this must reach the override,
            // giving 8.
            Method(b, "W", typeof(int), 0, new Bindings.BindingNode(Name("V"), new Compilation.NodeList(0)));
            // With ICloneable passed to the name and no PUBLIC flag, Clone becomes an explicit
            // implementation of the interface method.
            GeneratedMethods.MethodBody clone = new GeneratedMethods.MethodBody(b, TypeOf(typeof(object)), 0, new MemberNames.CacheOptions("Clone", null, TypeOf(typeof(ICloneable)), Context.SourceLocation.Null), Signatures.MethodSignature.Empty, null);
            clone.GetBody().AppendChild(new ReturnStatements.EmitterBlockBase(new Int32Literals.Int32Constant(module.GetStage(), 4, Context.SourceLocation.Null), Context.SourceLocation.Null));
            b.AddMember(clone);
            Type type = Build("B");
            // Reflection joins a nested type to its outer type with '+', so "O+In" shows In was
            // emitted nested.
            Assert.Equal("O+In", type.Assembly.GetType("O").GetMethod("Make").Invoke(null, null).GetType().FullName);
            object made = Activator.CreateInstance(type);
            Assert.Equal(8, type.GetMethod("W").Invoke(made, null));
            // Clone is reached only through the interface, and it returns the boxed 4.
            Assert.Equal(4, ((ICloneable)made).Clone());
        }

        // namespace N { class K { } class P { static object Make() => new K(); } }
        [Fact]
        public void TypesOfANamespaceFindEachOtherBySimpleName()
        {
            // N is added to the file as a scope that holds declared types, standing for a
            // namespace.
            Hosting.BindingScope scope = new Hosting.BindingScope(new MemberNames.CacheOptions("N"), file);
            file.AddDeclaredType(scope);
            foreach (string name in new[] { "K", "P" })
                scope.AddDeclaredType(new Reporting.ReportSink(scope, new MemberNames.CacheOptions(name), ModifierFlags.ModifierFlags.PUBLIC, null));
            // Members keep their order of addition, so index 1 is P, after K.
            Method((Reporting.ReportSink)scope.GetMembers()[1], "Make", typeof(object), ModifierFlags.ModifierFlags.STATIC, new CodeWrapping.CallEmitter(Name("K"), null, Context.SourceLocation.Null));
            // A full name of "N.K" shows that K was placed in N and that P's simple name "K" found
            // it.
            Assert.Equal("N.K", Build("N.P").GetMethod("Make").Invoke(null, null).GetType().FullName);
        }
    }
}
