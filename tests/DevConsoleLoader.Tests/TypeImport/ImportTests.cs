// Imported types: the core library's import filling the core types, a framework type read
// through TypeMapping.ReflectedType with a member found on it, and type arguments put into a
// generic type's base type and interfaces.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ModelTypes;
using Loading;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;
using Code = FieldDescriptor.FieldTypeCode;

namespace DevConsoleLoader.Tests.TypeImport
{
    /// <summary>
    /// Each test builds its own EmitContext and Listener, so diagnostics and imported types are not
    /// shared between tests; the Assert.Same checks below expect the same TypeInfo instance back
    /// each time one type is reached.
    /// </summary>
    public class ImportTests
    {
        // A generic type whose base names the type itself.
        public class Node<T> : List<Node<T>>
        {
        }

        /// <summary>
        /// Passes null where MethodEmissionTests passes a ModuleBuilder, so these tests import and
        /// resolve types and emit only into DynamicMethods.
        /// </summary>
        static ModuleCompilation.EmitContext Module(Listener listener)
        {
            return new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
        }

        [Fact]
        public void CoreLibraryImportFillsCoreTypes()
        {
            Listener listener = new Listener();
            ModuleCompilation.EmitContext module = Module(listener);
            // RegisterReferences runs before GetStage is read, since the asserts below expect the
            // stage's core types to be filled by the import it triggers.
            new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ImportTests).Assembly.Location }).RegisterReferences(module);
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            Assert.Equal(Code.Int32, stage.Int32.TypeCode());
            Assert.Same(typeof(int), stage.Int32.GetClrType());
            // Int32's base is ValueType and ValueType's base is Object, so two GetBaseType steps
            // must land on the very stage.Object instance.
            Assert.Same(stage.Object, stage.Int32.GetBaseType().GetBaseType());
            // Reaching string by namespace and name through the global namespace must give the
            // same instance the stage holds.
            Assert.Same(stage.String, module.GetGlobalNamespace().GetNamespace(typeof(string).Namespace, false).LookupType(null, typeof(string).Name, 0, Lookup.BindingKind.Default, Context.SourceLocation.None));
            // GetNullableType is read off G7lnXCPPq9 after registering, and ahua6BB3Rod is
            // expected to give 1 for it, as it does for the open List<> below.
            Assert.Equal(1, module.G7lnXCPPq9().GetNullableType().ahua6BB3Rod());
            Assert.Contains(typeof(ImportTests).Assembly, module.GetReferencedAssemblies());
            // Checked last, so that a diagnostic raised by the import or by any lookup above fails
            // the test.
            Assert.Empty(listener.Codes);
        }

        [Fact]
        public void MissingReferenceIsReported()
        {
            Listener listener = new Listener();
            ModuleCompilation.EmitContext module = Module(listener);
            // The path has no file behind it; code 6 is expected among those reported, and the
            // stage's Object is still expected to be set.
            new AssemblyResolution.AssemblyResolver(module, new[] { "/nowhere/missing.dll" }).RegisterReferences(module);
            Assert.Contains(6, listener.Codes);
            Assert.NotNull(module.GetStage().Object);
        }

        [Fact]
        public void ReflectedTypeMemberIsFound()
        {
            // An AssemblyLoader built directly, with no resolver, imports framework types by
            // System.Type.
            AssemblyLoader loader = new AssemblyLoader(Module(new Listener()));
            TypeInfo list = loader.ImportType(typeof(List<>));
            Assert.Equal(1, list.ahua6BB3Rod());
            ModelMembers.ArrayNode add = MemberTables.BindingContext.FindMember(list, new MemberFilters.FieldAccess("Add", 0, MemberKinds.TypeKind.Method, null, null), Bindings.BindingMode.Default);
            Assert.Same(list, add.GetDeclaringType());
            // The cast holds only if FindMember returned a method for the Method filter; any other
            // member kind throws InvalidCastException here.
            Assert.Equal(1, ((ModelMethods.AttributeBuilderSource)add).GetParameters().GetCount());
            // Private members are left out; ToString is found on the base type.
            Assert.Null(MemberTables.BindingContext.FindMember(list, MemberFilters.FieldAccess.Field("_items", null), Bindings.BindingMode.Default));
            Assert.NotNull(MemberTables.BindingContext.FindMember(list, new MemberFilters.FieldAccess("ToString", 0, MemberKinds.TypeKind.Method, null, null), Bindings.BindingMode.Default));
        }

        [Fact]
        public void TypeArgumentsGoIntoBaseAndInterfaces()
        {
            ModuleCompilation.EmitContext module = Module(new Listener());
            AssemblyLoader loader = new AssemblyLoader(module);
            TypeInfo intType = loader.ImportType(typeof(int));
            // int and string come from the same loader as the generic definitions, so the
            // constructed types below can be compared by identity.
            TypeInfo stringType = loader.ImportType(typeof(string));

            // KeyedCollection<TKey,TItem> derives from Collection<TItem>, so with TKey as string
            // and TItem as int the base must be Collection<int>, the same instance the loader
            // gives for that closed type.
            TypeInfo keyed = loader.ImportType(typeof(KeyedCollection<,>)).MakeGeneric(module, new[] { stringType, intType });
            Assert.Same(loader.ImportType(typeof(Collection<int>)), keyed.GetBaseType());

            TypeInfo listOfInt = loader.ImportType(typeof(List<>)).MakeGeneric(module, new[] { intType });
            // List<T> implements IList<T>, so with T as int the children are expected to include
            // the imported IList<int>.
            Assert.Contains(loader.ImportType(typeof(IList<int>)), listOfInt.GetChildren());

            TypeInfo node = loader.ImportType(typeof(Node<>)).MakeGeneric(module, new[] { intType });
            // Node<int> derives from List<Node<int>>, so the base's first type argument must map
            // back to node itself, not to a second copy.
            Assert.Same(node, node.GetBaseType().GetTypeArguments()[0]);
        }

        [Fact]
        public void ConstructedTypeMembersTakeTypeArguments()
        {
            ModuleCompilation.EmitContext module = Module(new Listener());
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ImportTests).Assembly.Location });
            resolver.RegisterReferences(module);
            TypeInfo intType = module.GetStage().Int32;
            // Imported already closed, as List<int>, rather than built from List<> with
            // MakeGeneric.
            TypeInfo listOfInt = resolver.GetLoader().ImportType(typeof(List<int>));
            ModelMembers.ArrayNode count = MemberTables.BindingContext.FindMember(listOfInt, new MemberFilters.FieldAccess("get_Count", 0, MemberKinds.TypeKind.Method, null, null), Bindings.BindingMode.Default);
            Assert.Same(listOfInt, count.GetDeclaringType());
            // The found member keeps a MethodInfo declared on List<int>, so calls emitted through
            // it target the closed type's method.
            Assert.Same(typeof(List<int>), ((ModelMethods.AttributeBuilderSource)count).GetMethodInfo().DeclaringType);
            // list[1] through List<int>'s indexer, read as an int and run.
            Compilation.NodeList indexes = new Compilation.NodeList(1);
            indexes.Add(new Ast.ListItem(new Int32Literals.Int32Constant(intType, 1, Context.SourceLocation.Null)));
            // The indexer's result type must come out as the stage's Int32, which shows T was
            // replaced by int.
            ExpressionModel.Expression2 load = new App.Lookup.ProxyNode(new Argument(listOfInt), indexes, Context.SourceLocation.Null).Resolve(new Data.Options.OptionSet(module));
            Assert.Same(intType, load.Type);
            // The resolved expression reads the list from this method's single parameter; with
            // {10, 20} and index 1 the delegate returns 20.
            System.Reflection.Emit.DynamicMethod method = new System.Reflection.Emit.DynamicMethod("c2", typeof(int), new[] { typeof(List<int>) });
            System.Reflection.Emit.ILGenerator il = method.GetILGenerator();
            load.Emit(new ILWriting.ILWriter(null, il, null, null));
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            Assert.Equal(20, ((System.Func<List<int>, int>)method.CreateDelegate(typeof(System.Func<List<int>, int>)))(new List<int> { 10, 20 }));
        }

        [Fact]
        public void ImportedNullableIsLifted()
        {
            ModuleCompilation.EmitContext module = Module(new Listener());
            new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ImportTests).Assembly.Location }).RegisterReferences(module);
            TypeInfo intType = module.GetStage().Int32;
            // Nullable<T> closed over the stage's int; GetFirstArgument must give back that same
            // Int32 instance.
            TypeInfo nullableInt = module.G7lnXCPPq9().GetNullableType().MakeGeneric(module, new[] { intType });
            Assert.True(nullableInt.IsNullable());
            Assert.Same(intType, ReflectionHelpers.BindingHelpers.GetFirstArgument(nullableInt));
            // int to int?, wrapped through Nullable<int>'s constructor and run.
            ExpressionModel.Expression2 wrap = BindingSupport.ExpressionBuilder.EmitConversion(new Data.Options.OptionSet(module), new Int32Literals.Int32Constant(intType, 7, Context.SourceLocation.Null), nullableInt, Context.SourceLocation.Null);
            // The method returns int?, so the converted constant must produce a Nullable<int>
            // holding 7 for the delegate to return.
            System.Reflection.Emit.DynamicMethod method = new System.Reflection.Emit.DynamicMethod("c2", typeof(int?), System.Type.EmptyTypes);
            System.Reflection.Emit.ILGenerator il = method.GetILGenerator();
            wrap.Emit(new ILWriting.ILWriter(null, il, null, null));
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            Assert.Equal(7, ((System.Func<int?>)method.CreateDelegate(typeof(System.Func<int?>)))());
        }
    }
}
