// A method whose last parameter is a params array, declared with its parameter's type still to
// resolve, is defined and emitted: the parameter gets its type and name; the attribute such a
// parameter carries is a predefined one whose type no line of the first commit names, so none is
// attached.
using System;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.C6
{
    public class ParamsParameterTests
    {
        [Fact]
        public void ParamsMethodIsDefinedAndEmitted()
        {
            Listener listener = new Listener();
            ModuleBuilder moduleBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("C6Params"), AssemblyBuilderAccess.Run).DefineDynamicModule("C6Params");
            Metadata3.EmitContext module = new Metadata3.EmitContext(moduleBuilder, null, new Sinks.DiagnosticSink(listener));
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new string[0]);
            resolver.RegisterReferences(module);
            Holder holder = new Holder(module);
            holder.CreateContainer(moduleBuilder);
            Descriptors2.TypeInfo array = resolver.GetLoader().GxG44xrI9t0(typeof(int[]));
            Signatures.MethodSignature parameters = new Signatures.MethodSignature(
                new t2KvS81kgVPyGwF8pFO.TypeReference[] { new Interception.Emit.MethodOverrideEmitter(new Rewriting.PassthroughNode(array, Context.SourceLocation.Null), "values", null, Context.SourceLocation.Null) });
            FJWQYbT1qJ2ZAB99GZ8.MethodBody method = new FJWQYbT1qJ2ZAB99GZ8.MethodBody(holder, new Rewriting.PassthroughNode(module.GetStage().Void, Context.SourceLocation.Null), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.STATIC, new eDFXroMjh9sgJBrG4ao.CacheOptions("Take"), parameters, null);
            Assert.True(method.iQYaoXkXj2g());
            method.opPaoHAa3kZ();
            holder.CloseContainer();
            ParameterInfo values = holder.Builder.CreateType().GetMethod("Take").GetParameters()[0];
            Assert.Equal("values", values.Name);
            Assert.Equal(typeof(int[]), values.ParameterType);
            Assert.Empty(values.GetCustomAttributes(false));
            Assert.Empty(listener.Codes);
        }
    }
}
