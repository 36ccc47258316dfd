// Iterators: the checks an iterator method passes through (OwnerType.CreateIterator), and the
// iterator class made for it taken through the type steps into a runtime module, run with yields
// inside and outside a try-finally; and the async state machine, whose builder members are not found.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;
using TypeInfo = ModelTypes.TypeInfo;
using Iterator = IteratorMethods.OwnerType;

namespace DevConsoleLoader.Tests.StatementsAndIterators
{
    public class IteratorTests
    {
        readonly Listener listener = new Listener();
        readonly ModuleBuilder moduleBuilder;
        readonly Loading.AssemblyLoader loader;
        readonly Holder holder;

        public IteratorTests()
        {
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("C5Iterators"), AssemblyBuilderAccess.Run);
            moduleBuilder = assembly.DefineDynamicModule("C5Iterators");
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(moduleBuilder, null, new Sinks.DiagnosticSink(listener));
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new string[0]);
            resolver.RegisterReferences(module);
            loader = resolver.GetLoader();
            holder = new Holder(module);
            holder.CreateContainer(moduleBuilder);
        }

        Iterator MakeIterator(Type returnType, ParameterDeclarations.Argument.BindingKind parameterKind = 0, Type parameterType = null)
        {
            TypeInfo type = loader.ImportType(returnType);
            Syntax.ExpressionNode typeNode = new Rewriting.PassthroughNode(type, Context.SourceLocation.Null);
            TypeInfo valueType = loader.ImportType(parameterType ?? returnType);
            Signatures.MethodSignature parameters = new Signatures.MethodSignature(
                new SignatureParameters.TypeReference[] { new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(valueType, Context.SourceLocation.Null), "value", parameterKind, null, Context.SourceLocation.Null) },
                new[] { valueType });
            GeneratedMethods.MethodBody method = new GeneratedMethods.MethodBody(holder, typeNode, ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.STATIC, new MemberNames.CacheOptions("Items"), parameters, null);
            method.ReturnType = type;
            return Iterator.CreateIterator(method, holder, 0);
        }

        // The iterator class taken through the type steps, with nothing reported, and loaded.
        Type Build(Iterator iterator)
        {
            Scopes.EmitScope storey = iterator.Storey;
            storey.CreateContainer(moduleBuilder);
            storey.DefineContainer();
            Assert.True(storey.Define());
            storey.Emit();
            Assert.Empty(listener.Codes);
            storey.CloseContainer();
            holder.CloseContainer();
            return storey.Builder.CreateType();
        }

        [Fact]
        public void OnlyIteratorTypesWithoutRefParametersMakeIterators()
        {
            Iterator enumerable = MakeIterator(typeof(IEnumerable<string>));
            Assert.True(enumerable.IsEnumerable);
            Assert.Same(loader.ImportType(typeof(string)), enumerable.ElementType);
            Assert.Contains(enumerable.Storey, holder.GetChildren());
            Iterator enumerator = MakeIterator(typeof(IEnumerator));
            Assert.False(enumerator.IsEnumerable);
            Assert.Same(loader.ImportType(typeof(object)), enumerator.ElementType);
            Assert.Empty(listener.Codes);

            Assert.Null(MakeIterator(typeof(List<string>)));
            Assert.Null(MakeIterator(typeof(IEnumerable<string>), ParameterDeclarations.Argument.BindingKind.REF));
            Assert.Equal(new[] { 1624, 1623 }, listener.Codes.ToArray());

            // An enumerable's class implements the enumerable interfaces before the enumerator ones.
            enumerable.Storey.CreateContainer(moduleBuilder);
            enumerable.Storey.DefineContainer();
            Assert.Equal(new[] { typeof(IEnumerable), typeof(IEnumerable<string>), typeof(IEnumerator), typeof(IDisposable), typeof(IEnumerator<string>) }, enumerable.Storey.Builder.GetInterfaces());
        }

        [Fact]
        public void EnumeratorClassIsDefinedAndEmitted()
        {
            Scopes.EmitScope storey = MakeIterator(typeof(IEnumerator<string>)).Storey;
            storey.CreateContainer(moduleBuilder);
            storey.DefineContainer();
            Assert.Equal(new[] { typeof(IEnumerator), typeof(IDisposable), typeof(IEnumerator<string>) }, storey.Builder.GetInterfaces());
            Assert.True(storey.Define());
            // Current value and disposing flag fields; the two Current properties, the generic
            // one first; Dispose; Reset (no GetEnumerator for an enumerator); the state field;
            // the default constructor and MoveNext. The parameter's field comes first.
            List<MemberModel.CacheBackend> members = storey.GetMembers();
            Assert.Equal(10, members.Count);
            Assert.IsType<AttributeModel.BindingOptions>(members[8]);
            Assert.Equal(typeof(bool), ((GeneratedMethods.MethodBody)members[9]).GetMethodBuilder().ReturnType);
            Assert.Equal(new[] { typeof(IEnumerator<string>), typeof(string), typeof(bool), typeof(int) }, new[] { members[0], members[1], members[2], members[7] }.Select(m => ((Checksums.ChecksumCalculator)m).GetFieldInfo().FieldType));
            Assert.Equal(new[] { typeof(string), typeof(object) }, members.GetRange(3, 2).Select(m => ((PropertyDeclarations.IdentifierNode)m).Get.GetMethodBuilder().ReturnType));
            Assert.Equal(nameof(IDisposable.Dispose), members[5].GetName());
            Assert.Equal(typeof(void), ((GeneratedMethods.MethodBody)members[6]).GetMethodBuilder().ReturnType);
            storey.Emit();
            Assert.Empty(listener.Codes);
            storey.CloseContainer();
        }
    
        // An enumerator method's body of two yield returns and a yield break, run through the
        // iterator class's MoveNext (its type loads: every interface method is mapped). The
        // second item is a local set before the first yield: it lives in a field of the class.
        [Fact]
        public void IteratorClassRunsTheBodyToYieldItsItems()
        {
            Iterator iterator = MakeIterator(typeof(IEnumerator<string>));
            Targets.AttributeTarget body = iterator.Body;
            Pipeline.Stages.PipelineStage stage = holder.FindModule().GetStage();
            BindingNodes.BindingNode local = new BindingNodes.BindingNode((App.Tree.LayoutNode)null, "x", Context.SourceLocation.Null) { Type = stage.String };
            body.AppendChild(new Wrappers.ValueWrapper(new Indexing.IndexNode(local.CreateReference(null, Context.SourceLocation.Null), new Literals.String.StringLiteral(stage, "b", Context.SourceLocation.Null), Context.SourceLocation.Null)));
            body.AppendChild(new Scripting.Runtime.StatusCheckNode(new Literals.String.StringLiteral(stage, "a", Context.SourceLocation.Null), Context.SourceLocation.Null));
            body.AppendChild(new Scripting.Runtime.StatusCheckNode(local.CreateReference(null, Context.SourceLocation.Null), Context.SourceLocation.Null));
            body.AppendChild(new Scripting.Runtime.FlagResetNode(Context.SourceLocation.Null));
            body.AppendChild(new Scripting.Runtime.StatusCheckNode(new Literals.String.StringLiteral(stage, "c", Context.SourceLocation.Null), Context.SourceLocation.Null));
            IEnumerator<string> items = (IEnumerator<string>)Activator.CreateInstance(Build(iterator), true);
            List<string> yielded = new List<string>();
            while (items.MoveNext())
            {
                yielded.Add(items.Current);
                Assert.Equal(items.Current, ((IEnumerator)items).Current);
            }
            Assert.Equal(new[] { "a", "b" }, yielded);
            Assert.False(items.MoveNext());
            Assert.Throws<NotSupportedException>(() => items.Reset());
        }

        // A try whose code yields: MoveNext resumes inside it; its finally part runs when the
        // body leaves the try, not while MoveNext suspends there, and Dispose runs it too.
        [Fact]
        public void IteratorResumesInsideTryAndRunsItsFinallyOnLeavingOrDispose()
        {
            Iterator iterator = MakeIterator(typeof(IEnumerator<string>));
            Pipeline.Stages.PipelineStage stage = holder.FindModule().GetStage();
            Func<string, ExpressionModel.Expression2> text = value => new Literals.String.StringLiteral(stage, value, Context.SourceLocation.Null);
            BindingNodes.BindingNode local = new BindingNodes.BindingNode((App.Tree.LayoutNode)null, "x", Context.SourceLocation.Null) { Type = stage.String };
            EmitNodes.EmitNodeType cleanup = new EmitNodes.EmitNodeType(null, Context.SourceLocation.Null, Context.SourceLocation.Null);
            cleanup.AppendChild(new Wrappers.ValueWrapper(new Indexing.IndexNode(local.CreateReference(null, Context.SourceLocation.Null), text("f"), Context.SourceLocation.Null)));
            CodeModel.CodeNode guarded = new Statements.CompositeStatement(new Scripting.Runtime.StatusCheckNode(text("a"), Context.SourceLocation.Null), new Scripting.Runtime.StatusCheckNode(text("b"), Context.SourceLocation.Null));
            iterator.Body.AppendChild(new IlEmit.EmitNode(guarded, cleanup, Context.SourceLocation.Null));
            iterator.Body.AppendChild(new Scripting.Runtime.StatusCheckNode(local.CreateReference(null, Context.SourceLocation.Null), Context.SourceLocation.Null));
            Type type = Build(iterator);
            FieldInfo x = type.GetFields().Single(field => field.Name.StartsWith("<x>"));

            IEnumerator<string> items = (IEnumerator<string>)Activator.CreateInstance(type, true);
            Assert.True(items.MoveNext());
            Assert.Null(x.GetValue(items));
            List<string> yielded = new List<string> { items.Current };
            while (items.MoveNext())
                yielded.Add(items.Current);
            Assert.Equal(new[] { "a", "b", "f" }, yielded);

            IEnumerator<string> disposed = (IEnumerator<string>)Activator.CreateInstance(type, true);
            Assert.True(disposed.MoveNext());
            disposed.Dispose();
            Assert.Equal("f", x.GetValue(disposed));
            Assert.False(disposed.MoveNext());
        }

        // An async body moves into a state machine nested in the declaring type (Rebind, as
        // MemberBinder calls it); the builder members it calls are named by placeholders and not
        // found (1993), so the class is made without them.
        [Fact]
        public void AsyncStateMachineFindsNoBuilderMembersByHiddenNames()
        {
            TypeInfo task = loader.ImportType(typeof(System.Threading.Tasks.Task));
            GeneratedMethods.MethodBody method = new GeneratedMethods.MethodBody(holder, new Rewriting.PassthroughNode(task, Context.SourceLocation.Null), ModifierFlags.ModifierFlags.PUBLIC, new MemberNames.CacheOptions("Run"), Signatures.MethodSignature.Empty, null);
            Hosting.EmitterHost body = new Hosting.EmitterHost(null, Signatures.MethodSignature.Empty, Context.SourceLocation.Null, 0);
            Assert.NotNull(body.Rebind(new Data.Options.OptionSet(method), holder.FindModule(), Signatures.MethodSignature.Empty, task, null, Context.SourceLocation.Null));
            Scopes.EmitScope stateMachine = holder.GetChildren().OfType<ILWeaving.TypeEmitter>().Single();
            stateMachine.CreateContainer(moduleBuilder);
            stateMachine.DefineContainer();
            Assert.True(stateMachine.Define());
            Assert.Equal(new[] { 1993 }, listener.Codes.ToArray());
        }
    
        // An enumerable iterator method returns a new iterator (its default constructor, found in
        // its member table) in state -2 with its parameter kept in a field, which the body
        // reads; the first GetEnumerator takes that iterator for itself, later ones make new
        // iterators. The untyped GetEnumerator goes through the generic one.
        [Fact]
        public void EnumerableIteratorHandsOutEnumerators()
        {
            Iterator iterator = MakeIterator(typeof(IEnumerable<string>), 0, typeof(string));
            Targets.AttributeTarget body = iterator.Body;
            body.AppendChild(new Scripting.Runtime.StatusCheckNode(new Hosting.ParameterNode(body, 0, Context.SourceLocation.Null), Context.SourceLocation.Null));
            Scopes.EmitScope storey = iterator.Storey;
            storey.CreateContainer(moduleBuilder);
            storey.DefineContainer();
            Assert.True(storey.Define());
            storey.Emit();
            // The iterator method itself makes the iterator and returns it.
            MethodDeclarations.DescriptorBase method = iterator.Method;
            Assert.True(method.DefineBuilder());
            method.EmitMethodBody();
            Assert.Empty(listener.Codes);
            storey.CloseContainer();
            holder.CloseContainer();
            IEnumerable<string> items = (IEnumerable<string>)holder.Builder.CreateType().GetMethod("Items").Invoke(null, new object[] { "a" });
            IEnumerator<string> first = items.GetEnumerator();
            Assert.Same(items, first);
            Assert.True(first.MoveNext());
            Assert.Equal("a", first.Current);
            Assert.False(first.MoveNext());
            Assert.NotSame(items, items.GetEnumerator());
            Assert.IsAssignableFrom<IEnumerator<string>>(((IEnumerable)items).GetEnumerator());
        }
    }
}
