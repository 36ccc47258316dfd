// Imported types: the core library's import filling the core types, a framework type read
// through TypeMapping.ReflectedType with a member found on it, and type arguments put into a
// generic type's base type and interfaces.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Descriptors2;
using Loading;
using Xunit;
using Code = FieldDescriptor.FieldTypeCode;

namespace DevConsoleLoader.Tests.C2
{
    public class ImportTests
    {
        // A generic type whose base names the type itself.
        public class Node<T> : List<Node<T>>
        {
        }

        static Metadata3.EmitContext Module(Listener listener)
        {
            return new Metadata3.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
        }

        [Fact]
        public void CoreLibraryImportFillsCoreTypes()
        {
            Listener listener = new Listener();
            Metadata3.EmitContext module = Module(listener);
            new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ImportTests).Assembly.Location }).RegisterReferences(module);
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            Assert.Equal(Code.Int32, stage.Int32.TypeCode());
            Assert.Same(typeof(int), stage.Int32.GetClrType());
            Assert.Same(stage.Object, stage.Int32.GetBaseType().GetBaseType());
            Assert.Same(stage.String, module.MvU458KYlWx().GM24DvPV06m(typeof(string).Namespace, false).LookupType(null, typeof(string).Name, 0, Lookup.BindingKind.Default, Context.SourceLocation.None));
            Assert.Equal(1, module.G7lnXCPPq9().GetNullableType().ahua6BB3Rod());
            Assert.Contains(typeof(ImportTests).Assembly, module.GetReferencedAssemblies());
            Assert.Empty(listener.Codes);
        }

        [Fact]
        public void MissingReferenceIsReported()
        {
            Listener listener = new Listener();
            Metadata3.EmitContext module = Module(listener);
            new AssemblyResolution.AssemblyResolver(module, new[] { "/nowhere/missing.dll" }).RegisterReferences(module);
            Assert.Contains(6, listener.Codes);
            Assert.NotNull(module.GetStage().Object);
        }

        [Fact]
        public void ReflectedTypeMemberIsFound()
        {
            AssemblyLoader loader = new AssemblyLoader(Module(new Listener()));
            TypeInfo list = loader.GxG44xrI9t0(typeof(List<>));
            Assert.Equal(1, list.ahua6BB3Rod());
            Storage2.ArrayNode add = O1ijN5Tl4jIwuC7wf63.BindingContext.KZH4laMyV7E(list, new gOvvgJTdYY2XTYm8bVf.FieldAccess("Add", 0, deAGXGyztDnnCg6w7SE.TypeKind.Method, null, null), Bindings.BindingMode.Default);
            Assert.Same(list, add.GetDeclaringType());
            Assert.Equal(1, ((Metadata2.AttributeBuilderSource)add).GetParameters().GetCount());
            // Private members are left out; ToString is found on the base type.
            Assert.Null(O1ijN5Tl4jIwuC7wf63.BindingContext.KZH4laMyV7E(list, gOvvgJTdYY2XTYm8bVf.FieldAccess.Field("_items", null), Bindings.BindingMode.Default));
            Assert.NotNull(O1ijN5Tl4jIwuC7wf63.BindingContext.KZH4laMyV7E(list, new gOvvgJTdYY2XTYm8bVf.FieldAccess("ToString", 0, deAGXGyztDnnCg6w7SE.TypeKind.Method, null, null), Bindings.BindingMode.Default));
        }

        [Fact]
        public void TypeArgumentsGoIntoBaseAndInterfaces()
        {
            Metadata3.EmitContext module = Module(new Listener());
            AssemblyLoader loader = new AssemblyLoader(module);
            TypeInfo intType = loader.GxG44xrI9t0(typeof(int));
            TypeInfo stringType = loader.GxG44xrI9t0(typeof(string));

            TypeInfo keyed = loader.GxG44xrI9t0(typeof(KeyedCollection<,>)).MakeGeneric(module, new[] { stringType, intType });
            Assert.Same(loader.GxG44xrI9t0(typeof(Collection<int>)), keyed.GetBaseType());

            TypeInfo listOfInt = loader.GxG44xrI9t0(typeof(List<>)).MakeGeneric(module, new[] { intType });
            Assert.Contains(loader.GxG44xrI9t0(typeof(IList<int>)), listOfInt.GetChildren());

            TypeInfo node = loader.GxG44xrI9t0(typeof(Node<>)).MakeGeneric(module, new[] { intType });
            Assert.Same(node, node.GetBaseType().GetTypeArguments()[0]);
        }

        class Listener : Reporting.DiagnosticListener
        {
            public readonly List<int> Codes = new List<int>();

            public override void Report(int code, Context.SourceLocation location, string message)
            {
                Codes.Add(code);
            }
        }
    }
}
