// Methods declared in a type, defined, emitted and called: one whose last parameter is a params
// array declared with its type still to resolve (the parameter gets its type and name; the
// attribute such a parameter carries is a predefined one whose type no line of the first commit
// names, so none is attached); and decimal constants, built with the constructors of decimal that
// the core library's import finds.
using System;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;
using TypeInfo = ModelTypes.TypeInfo;

namespace DevConsoleLoader.Tests.TypeDeclarations
{
    public class MethodEmissionTests
    {
        readonly Listener listener = new Listener();
        readonly ModuleCompilation.EmitContext module;
        readonly AssemblyResolution.AssemblyResolver resolver;
        readonly Holder holder;

        public MethodEmissionTests()
        {
            ModuleBuilder moduleBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("C6Methods"), AssemblyBuilderAccess.Run).DefineDynamicModule("C6Methods");
            module = new ModuleCompilation.EmitContext(moduleBuilder, null, new Sinks.DiagnosticSink(listener));
            resolver = new AssemblyResolution.AssemblyResolver(module, new string[0]);
            resolver.RegisterReferences(module);
            holder = new Holder(module);
            holder.CreateContainer(moduleBuilder);
        }

        // A public static method of the holder, defined and emitted; a null value leaves its body empty.
        void Define(string name, TypeInfo returnType, Signatures.MethodSignature parameters, ExpressionModel.Expression2 value)
        {
            GeneratedMethods.MethodBody method = new GeneratedMethods.MethodBody(holder, new Rewriting.PassthroughNode(returnType, Context.SourceLocation.Null), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.STATIC, new MemberNames.CacheOptions(name), parameters, null);
            Targets.AttributeTarget body = new Targets.AttributeTarget(holder, Signatures.MethodSignature.Empty, Context.SourceLocation.Null, 0);
            if (value != null)
                body.AppendChild(new ReturnStatements.EmitterBlockBase(value, Context.SourceLocation.Null));
            method.vWDagmd6Acw(body);
            Assert.True(method.DefineBuilder());
            method.EmitMethodBody();
        }

        Type Close()
        {
            holder.CloseContainer();
            Assert.Empty(listener.Codes);
            return holder.Builder.CreateType();
        }

        [Fact]
        public void ParamsMethodIsDefinedAndEmitted()
        {
            TypeInfo array = resolver.GetLoader().ImportType(typeof(int[]));
            Define("Take", module.GetStage().Void, new Signatures.MethodSignature(
                new SignatureParameters.TypeReference[] { new Interception.Emit.MethodOverrideEmitter(new Rewriting.PassthroughNode(array, Context.SourceLocation.Null), "values", null, Context.SourceLocation.Null) }), null);
            ParameterInfo values = Close().GetMethod("Take").GetParameters()[0];
            Assert.Equal("values", values.Name);
            Assert.Equal(typeof(int[]), values.ParameterType);
            Assert.Empty(values.GetCustomAttributes(false));
        }

        [Fact]
        public void DecimalConstantsAreBuiltWithTheirConstructors()
        {
            decimal[] values = { 7m, 5000000000m, -1.5m };
            for (int i = 0; i < values.Length; i++)
                Define("D" + i, module.GetStage().Decimal, Signatures.MethodSignature.Empty, new IL.Constants.DecimalConstant(module.GetStage(), values[i], Context.SourceLocation.Null));
            Type type = Close();
            for (int i = 0; i < values.Length; i++)
                Assert.Equal(values[i], type.GetMethod("D" + i).Invoke(null, null));
        }
    }
}
