// Loops: a for loop summing 1..n and foreach loops over an array and over an enumerable, built
// through the compiler's statement classes, checked, emitted into a DynamicMethod and run; the
// break statement, which finds the loop that encloses it (a for and a while loop that only it
// ends) and is reported (139) outside one; a fixed statement over an array; a using statement;
// and a compound assignment, whose target's index is evaluated once.
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using BindingNodes;
using CodeModel;
using Context;
using Data.Options;
using Descriptors2;
using DQt3pIdq8jZQtE08W4t;
using Trees2;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.C5
{
    public class StatementTests
    {
        // Two operands and the opcodes that combine them (the operators are not under test).
        class Op : Expression2
        {
            Expression2 left, right;
            readonly OpCode[] codes;

            public Op(TypeInfo type, Expression2 left, Expression2 right, params OpCode[] codes)
            {
                Type = type;
                this.left = left;
                this.right = right;
                this.codes = codes;
            }

            protected override Expression2 ReplaceSymbol(OptionSet options)
            {
                left = left.Resolve(options);
                right = right.Resolve(options);
                return this;
            }

            public override void Emit(ILWriter writer)
            {
                left.Emit(writer);
                right.Emit(writer);
                foreach (OpCode code in codes)
                    writer.Emit(code);
            }
        }

        readonly Listener listener = new Listener();
        readonly Metadata3.EmitContext module;
        readonly Loading.AssemblyLoader loader;
        readonly Visitation.EmitContext context;
        readonly TypeInfo intType;

        public StatementTests()
        {
            module = new Metadata3.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(StatementTests).Assembly.Location });
            resolver.RegisterReferences(module);
            loader = resolver.GetLoader();
            context = new Visitation.EmitContext(module, null, null);
            intType = module.GetStage().Int32;
        }

        BindingNode Local(string name, TypeInfo type = null)
        {
            return new BindingNode((App.Tree.LayoutNode)null, name, SourceLocation.Null) { Type = type };
        }

        Expression2 Read(BindingNode local)
        {
            return local.CreateReference(context, SourceLocation.Null);
        }

        Expression2 Int(int value)
        {
            return new Hi8H1sjmYQ4Heigl8Gv.Int32Constant(intType, value, SourceLocation.Null);
        }

        CodeNode Assign(BindingNode local, Expression2 value)
        {
            return new Wrappers.ValueWrapper(new Indexing.IndexNode(Read(local), value, SourceLocation.Null));
        }

        // sum = 0; <loop>; return sum; checked, emitted and made a delegate.
        Func<TArg, int> Compile<TArg>(BindingNode sum, CodeNode loop)
        {
            CodeNode body = new Statements.CompositeStatement(new Statements.CompositeStatement(Assign(sum, Int(0)), loop), new WyMi2Ukgw0MiywQ9BiK.EmitterBlockBase(Read(sum), SourceLocation.Null));
            Assert.True(body.CanApply(context));
            Assert.Empty(listener.Codes);
            body.Transform(default(QeA0fnKvjbD54yZCTKH.ExpressionNode));
            DynamicMethod method = new DynamicMethod("c5", typeof(int), new[] { typeof(TArg) });
            body.Generate(new ILWriter(null, method.GetILGenerator(), null, null));
            return (Func<TArg, int>)method.CreateDelegate(typeof(Func<TArg, int>));
        }

        [Fact]
        public void ForLoopSumsOneToN()
        {
            BindingNode i = Local("i", intType), sum = Local("sum", intType);
            // for (i = 1; i <= n; i = i + 1) sum = sum + i;
            ForStatements.ForStatement loop = new ForStatements.ForStatement(SourceLocation.Null);
            loop.SetInitializer(Assign(i, Int(1)));
            loop.Condition = new CallTargets.CallTarget(new Op(module.GetStage().Boolean, Read(i), new Argument(intType), OpCodes.Cgt, OpCodes.Ldc_I4_0, OpCodes.Ceq));
            loop.Iterator = Assign(i, new Op(intType, Read(i), Int(1), OpCodes.Add));
            loop.SetBody(Assign(sum, new Op(intType, Read(sum), Read(i), OpCodes.Add)));
            Func<int, int> run = Compile<int>(sum, loop);
            Assert.Equal(55, run(10));
            Assert.Equal(0, run(0));
        }

        CodeNode SumEach(Expression2 collection, BindingNode sum, Expression2 variableType)
        {
            // foreach (<variableType> x in collection) sum = sum + x;
            BindingNode x = Local("x");
            return new CallSites.CallSite(variableType, x, collection, Assign(sum, new Op(intType, Read(sum), Read(x), OpCodes.Add)), null, SourceLocation.Null);
        }

        [Fact]
        public void ForeachSumsAnArrayAndAnEnumerable()
        {
            BindingNode sum = Local("sum", intType);
            Func<int[], int> array = Compile<int[]>(sum, SumEach(new Argument(new ArrayTypeProxies.ArrayTypeProxy(null, intType, 1)), sum, new App.Traversal.ChildWalker(SourceLocation.Null)));
            Assert.Equal(6, array(new[] { 1, 2, 3 }));
            Assert.Equal(0, array(new int[0]));

            // foreach (int x in (IEnumerable)items): GetEnumerator, MoveNext and Current unboxed to
            // int, and the enumerator disposed as the IDisposable it turns out to be when run.
            sum = Local("sum", intType);
            Func<System.Collections.IEnumerable, int> enumerable = Compile<System.Collections.IEnumerable>(sum, SumEach(new Argument(loader.GxG44xrI9t0(typeof(System.Collections.IEnumerable))), sum, new Rewriting.PassthroughNode(intType, SourceLocation.Null)));
            Tracked items = new Tracked();
            Assert.Equal(10, enumerable(items));
            Assert.True(items.Disposed);
        }

        class Tracked : IEnumerable<int>
        {
            public bool Disposed;

            public IEnumerator<int> GetEnumerator()
            {
                try
                {
                    yield return 4;
                    yield return 6;
                }
                finally
                {
                    Disposed = true;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        // fixed (int* p = array) <body>: the pointer gets the address of the array's first
        // element, pinned while the body runs, and null for a null or empty array.
        Func<int[], int> Fixed(Func<BindingNode, Expression2> value)
        {
            BindingNode sum = Local("sum", intType), p = Local("p");
            Parameters.ParameterBinding.BindingKind declaration = new Parameters.ParameterBinding.BindingKind(new Rewriting.PassthroughNode(PointerTypeProxies.PointerTypeProxy.GetOrCreatePointer(module, intType), SourceLocation.Null), p);
            declaration.Binding(new Argument(new ArrayTypeProxies.ArrayTypeProxy(null, intType, 1)));
            return Compile<int[]>(sum, new Parameters.ParameterBinding(declaration, Assign(sum, value(p)), SourceLocation.Null));
        }

        [Fact]
        public void FixedPointsAtTheFirstElementOfAnArray()
        {
            Assert.Equal(7, Fixed(p => new Op(intType, Read(p), Int(0), OpCodes.Add, OpCodes.Ldind_I4))(new[] { 7, 8 }));
            Func<int[], int> isNull = Fixed(p => new Op(intType, Read(p), Int(0), OpCodes.Ceq));
            Assert.Equal(new[] { 0, 1, 1 }, new[] { isNull(new[] { 7 }), isNull(new int[0]), isNull(null) });
        }

        class Resource : IDisposable
        {
            public bool Disposed;

            public void Dispose()
            {
                Disposed = true;
            }
        }

        // using (resource) sum = 5: the body runs, then the resource (tested against null) is
        // disposed through the Dispose that the core library's import found.
        [Fact]
        public void UsingDisposesItsResourceAfterTheBody()
        {
            BindingNode sum = Local("sum", intType);
            Func<IDisposable, int> run = Compile<IDisposable>(sum, new Query.Translation.QueryRewriter(new Argument(module.GetStage().ReleaseType), Assign(sum, Int(5)), SourceLocation.Null));
            Resource resource = new Resource();
            Assert.Equal(5, run(resource));
            Assert.True(resource.Disposed);
            Assert.Equal(5, run(null));
        }

        [Fact]
        public void BreakLeavesItsLoopAndIsReportedOutsideOne()
        {
            BindingNode sum = Local("sum", intType);
            // for (;;) { sum = sum + 1; break; }
            ForStatements.ForStatement loop = new ForStatements.ForStatement(SourceLocation.Null);
            loop.SetBody(new Statements.CompositeStatement(Assign(sum, new Op(intType, Read(sum), Int(1), OpCodes.Add)), new Weaving.Emitters.Branching.BranchEmitter(SourceLocation.Null)));
            Assert.Equal(1, Compile<int>(sum, loop)(0));
            // while (true) { sum = sum + 1; break; }
            sum = Local("sum", intType);
            CodeNode body = new Statements.CompositeStatement(Assign(sum, new Op(intType, Read(sum), Int(1), OpCodes.Add)), new Weaving.Emitters.Branching.BranchEmitter(SourceLocation.Null));
            Assert.Equal(1, Compile<int>(sum, new App.Conditions.ConditionRewriter(new CallTargets.CallTarget(new KOZgCNjBL8i7Q9LD7BG.BoolNodeBase(module.GetStage().Boolean, true, SourceLocation.Null)), body, SourceLocation.Null))(0));

            Assert.False(new Weaving.Emitters.Branching.BranchEmitter(SourceLocation.Null).CanApply(context));
            Assert.Equal(new[] { 139 }, listener.Codes.ToArray());
        }

        static int calls;

        public static int Next()
        {
            return calls++;
        }

        // A call of Next, which counts its calls.
        class NextCall : Expression2
        {
            public NextCall(TypeInfo type)
            {
                Type = type;
            }

            public override void Emit(ILWriter writer)
            {
                writer.Emit(OpCodes.Call, typeof(StatementTests).GetMethod(nameof(Next)));
            }
        }

        [Fact]
        public void CompoundAssignmentEvaluatesItsTargetOnce()
        {
            // a[Next()] += 10;
            Compilation.NodeList index = new Compilation.NodeList(1);
            index.Add(new Ast.ListItem(new NextCall(intType)));
            Expression2 element = new App.Lookup.ProxyNode(new Argument(new ArrayTypeProxies.ArrayTypeProxy(null, intType, 1)), index, SourceLocation.Null);
            CodeNode statement = new Wrappers.ValueWrapper(new Arithmetic.ArithmeticNode(ExpressionRewriting.BinaryExpression.BinaryOperator.Addition, element, Int(10)));
            Assert.True(statement.CanApply(context));
            statement.Transform(default(QeA0fnKvjbD54yZCTKH.ExpressionNode));
            DynamicMethod method = new DynamicMethod("c5", null, new[] { typeof(int[]) });
            ILWriter writer = new ILWriter(null, method.GetILGenerator(), null, null);
            statement.Generate(writer);
            writer.Emit(OpCodes.Ret);
            int[] array = { 1, 2 };
            calls = 0;
            ((Action<int[]>)method.CreateDelegate(typeof(Action<int[]>)))(array);
            Assert.Equal(new[] { 11, 2 }, array);
            Assert.Equal(1, calls);
        }
    }
}
