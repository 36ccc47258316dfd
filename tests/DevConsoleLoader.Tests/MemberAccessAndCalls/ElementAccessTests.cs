// Array elements read and written through the element access node (a strict one resolved again in a
// deferred caller leaves the caller's option on), values boxed and unboxed,
// a reference cast checked at run time, and a call of a generic method whose type argument is
// inferred: each built through the compiler's nodes, emitted into a DynamicMethod and run.
using System;
using App.Lookup;
using ArrayTypeProxies;
using Ast;
using BindingSupport;
using Compilation;
using Context;
using Data.Options;
using ModelTypes;
using ExpressionModel;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;
using Code = FieldDescriptor.FieldTypeCode;
using Kind = MemberKinds.TypeKind;

namespace DevConsoleLoader.Tests.MemberAccessAndCalls
{
    /// <summary>
    /// Tests that need imported library types build a module whose only registered reference is
    /// this test assembly's location, which gives a loader for StringBuilder and Enumerable; the
    /// others use Options, whose stage is filled by hand.
    /// </summary>
    public class ElementAccessTests
    {
        /// <summary>
        /// Tests compare node types against these instances by reference with Assert.Same, so the
        /// same objects are passed as array element types, as constant types and into the stage.
        /// </summary>
        static readonly TypeInfo IntType = new TypeInfo(null, Kind.Struct, Code.Int32, typeof(int));
        static readonly TypeInfo LongType = new TypeInfo(null, Kind.Struct, Code.Int64, typeof(long));
        static readonly TypeInfo ObjectType = new TypeInfo(null, Kind.Class, Code.Object, typeof(object));
        static readonly TypeInfo StringType = new TypeInfo(null, Kind.Class, Code.String, typeof(string));

        /// <summary>
        /// Builds an option set over a fresh module with no builder, no assembly handle and a
        /// silent listener; no references are registered, so the stage's Int, UInt, Long and ULong
        /// slots are the only types set, each by hand.
        /// </summary>
        static OptionSet Options()
        {
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(new Reporting.Silent.NullListener()));
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            stage.Int = IntType;
            stage.UInt = new TypeInfo(null, Kind.Struct, Code.UInt32, typeof(uint));
            stage.Long = LongType;
            stage.ULong = new TypeInfo(null, Kind.Struct, Code.UInt64, typeof(ulong));
            return new OptionSet(module);
        }

        /// <summary>
        /// Builds an element access with one index whose target is the compiled method's argument,
        /// typed as arrayType; each call makes a fresh node, so a store and a load built from it
        /// share no node.
        /// </summary>
        static ProxyNode Element(TypeInfo arrayType, Expression2 index)
        {
            // Sized for exactly one index; the two-index case builds its list by hand.
            NodeList indexes = new NodeList(1);
            indexes.Add(new ListItem(index));
            return new ProxyNode(new Argument(arrayType), indexes, SourceLocation.Null);
        }

        [Fact]
        public void ArrayElementIsWrittenThenRead()
        {
            OptionSet options = Options();
            TypeInfo arrayType = new ArrayTypeProxy(null, IntType, 1);
            // a[1L] = 7 (a long index is cast to a native int), then a[2] is the result.
            Expression2 store = new Indexing.IndexNode(Element(arrayType, new Int64Literals.Int64Constant(LongType, 1, SourceLocation.Null)), new Int32Literals.Int32Constant(IntType, 7, SourceLocation.Null), SourceLocation.Null).Resolve(options);
            Expression2 load = Element(arrayType, new Int32Literals.Int32Constant(IntType, 2, SourceLocation.Null)).Resolve(options);
            // A resolved array read comes back as a Continuation node whose type is the element
            // type itself, the very IntType instance.
            Assert.IsType<Continuation>(load);
            Assert.Same(IntType, load.Type);
            // The store is emitted as a statement, then the load pushes the int that the delegate
            // returns once Compile appends ret.
            Func<int[], int> run = Compile<int[], int>(writer =>
            {
                ((StatementExpressions.BaseHandler)store).EmitStatement(writer);
                load.Emit(writer);
            });
            int[] array = { 10, 20, 30 };
            // Trace: {10, 20, 30} becomes {10, 7, 30} after a[1] = 7, and a[2] still reads 30; the
            // second assertion shows the store wrote into the array the caller passed.
            Assert.Equal(30, run(array));
            Assert.Equal(new[] { 10, 7, 30 }, array);
            // On a two-element array the store to index 1 fits, but the read of index 2 is past
            // the end, so the runtime's bounds check throws.
            Assert.Throws<IndexOutOfRangeException>(() => run(new int[2]));
            // A strict element turns deferred; resolved again inside a deferred caller, it leaves
            // the caller's Deferred option on.
            ProxyNode strict = Element(new ArrayTypeProxy(null, StringType, 1), new Int32Literals.Int32Constant(IntType, 0, SourceLocation.Null));
            // The first resolve runs outside any deferred scope; only the second, inside the scope
            // opened by Set, is checked.
            strict.Strict = true;
            strict.Resolve(options);
            // The result of Set is disposed at the end of the using block, so the assertion on
            // IsDeferred has to sit inside it.
            using (options.Set(OptionSet.OptionFlags.Deferred))
            {
                strict.Resolve(options);
                Assert.True(options.IsDeferred());
            }
        }

        [Fact]
        public void IndexerIsWrittenThenRead()
        {
            // Unlike Options, this stage is not filled by hand; its Int32 and Char types come from
            // the module after the test assembly is registered.
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(new Reporting.Silent.NullListener()));
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ElementAccessTests).Assembly.Location });
            resolver.RegisterReferences(module);
            OptionSet options = new OptionSet(module);
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            TypeInfo builderType = resolver.GetLoader().ImportType(typeof(System.Text.StringBuilder));
            // b[0] = 'J', then b[1] through the StringBuilder's indexer.
            Expression2 store = new Indexing.IndexNode(Element(builderType, new Int32Literals.Int32Constant(stage.Int32, 0, SourceLocation.Null)), new CharLiterals.CharConstant(stage, 'J', SourceLocation.Null), SourceLocation.Null).Resolve(options);
            Expression2 load = Element(builderType, new Int32Literals.Int32Constant(stage.Int32, 1, SourceLocation.Null)).Resolve(options);
            // An indexer read resolves to an Enumerator2 node rather than the Continuation of an
            // array read, typed as the stage's Char.
            Assert.IsType<Enumerator2>(load);
            Assert.Same(stage.Char, load.Type);
            Func<System.Text.StringBuilder, char> run = Compile<System.Text.StringBuilder, char>(writer =>
            {
                ((StatementExpressions.BaseHandler)store).EmitStatement(writer);
                load.Emit(writer);
            });
            // Trace: "jo" with b[0] = 'J' becomes "Jo", and b[1] then reads 'o'.
            System.Text.StringBuilder text = new System.Text.StringBuilder("jo");
            Assert.Equal('o', run(text));
            Assert.Equal("Jo", text.ToString());
        }

        [Fact]
        public void WrongNumberOfIndexesFailsToResolve()
        {
            // Two indexes against a one-dimensional array type: Resolve answers null rather than
            // throwing, and the silent listener means no codes are checked.
            NodeList indexes = new NodeList(2);
            indexes.Add(new ListItem(new Int32Literals.Int32Constant(IntType, 0, SourceLocation.Null)));
            indexes.Add(new ListItem(new Int32Literals.Int32Constant(IntType, 0, SourceLocation.Null)));
            Assert.Null(new ProxyNode(new Argument(new ArrayTypeProxy(null, IntType, 1)), indexes, SourceLocation.Null).Resolve(Options()));
        }

        [Fact]
        public void ValueIsBoxedAndUnboxed()
        {
            OptionSet options = Options();
            // Converting the int argument to object boxes it; the delegate returns the boxed 5,
            // which Assert.Equal compares by value.
            Expression2 boxed = ExpressionBuilder.Convert(options, new Argument(IntType), ObjectType, SourceLocation.Null);
            Assert.Same(ObjectType, boxed.Type);
            Assert.Equal(5, Compile<int, object>(boxed.Emit)(5));
            // Unboxing checks the exact boxed type, so a boxed 42L throws InvalidCastException
            // even though its value would fit in an int.
            Expression2 unboxed = ExpressionBuilder.EmitConversion(options, new Argument(ObjectType), IntType, SourceLocation.Null);
            Func<object, int> unbox = Compile<object, int>(unboxed.Emit);
            Assert.Equal(42, unbox(42));
            Assert.Throws<InvalidCastException>(() => unbox(42L));
        }

        [Fact]
        public void GenericMethodCallInfersItsTypeArgument()
        {
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(new Reporting.Silent.NullListener()));
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ElementAccessTests).Assembly.Location });
            resolver.RegisterReferences(module);
            TypeInfo intType = module.GetStage().Int32;
            TypeInfo enumerable = resolver.GetLoader().ImportType(typeof(System.Linq.Enumerable));
            // Repeat is found among Enumerable's members as a method, then wrapped in a method
            // group with Enumerable as its type.
            ModelMembers.ArrayNode repeat = MemberTables.BindingContext.FindMember(enumerable, new MemberFilters.FieldAccess("Repeat", 1, Kind.Method, null, null), Bindings.BindingMode.Default);
            NodeList arguments = new NodeList(2);
            arguments.Add(new ListItem(new Int32Literals.Int32Constant(intType, 5, SourceLocation.Null)));
            arguments.Add(new ListItem(new Int32Literals.Int32Constant(intType, 3, SourceLocation.Null)));
            // The type argument is inferred from the arguments, the int constants 5 and 3, so the
            // result type's first type argument is the stage's Int32 instance.
            Expression2 call = new Bindings.BindingNode(MethodGroups.ExpressionNode.Create(repeat, enumerable, SourceLocation.Null), arguments).Resolve(new OptionSet(module));
            Assert.Same(intType, call.Type.GetTypeArguments()[0]);
            // Repeat is static, so the delegate's object argument is unused and passed as null;
            // Repeat(5, 3) yields 5, 5, 5.
            Assert.Equal(new[] { 5, 5, 5 }, Compile<object, System.Collections.Generic.IEnumerable<int>>(call.Emit)(null));
        }

        [Fact]
        public void DynamicCallWithoutRuntimeBinderIsReported()
        {
            // This test reads the reported codes, so it uses the collecting Listener rather than
            // the silent one.
            Listener listener = new Listener();
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            new AssemblyResolution.AssemblyResolver(module, new[] { typeof(ElementAccessTests).Assembly.Location }).RegisterReferences(module);
            NodeList arguments = new NodeList(1);
            arguments.Add(new ListItem(new Int32Literals.Int32Constant(module.GetStage().Int32, 1, SourceLocation.Null)));
            // With only this test assembly registered, invoking a value of the dynamic type
            // resolves to null instead of a node.
            Assert.Null(new Bindings.BindingNode(new Argument(module.GetStage().DynamicType), arguments).Resolve(new OptionSet(module)));
            // Exactly one diagnostic is reported, code 1969, and no other.
            Assert.Equal(new[] { 1969 }, listener.Codes.ToArray());
        }

        [Fact]
        public void ReferenceCastIsCheckedWhenRun()
        {
            // Object to string is a reference cast checked when run: a string passes through
            // unchanged, while a boxed int throws InvalidCastException.
            Expression2 cast = ExpressionBuilder.EmitConversion(Options(), new Argument(ObjectType), StringType, SourceLocation.Null);
            Func<object, string> run = Compile<object, string>(cast.Emit);
            Assert.Equal("text", run("text"));
            Assert.Throws<InvalidCastException>(() => run(5));
        }
    }
}
