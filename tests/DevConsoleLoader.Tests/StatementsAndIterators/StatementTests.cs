// Loops: a for loop summing 1..n and foreach loops over an array and over an enumerable, built
// through the compiler's statement classes, checked, emitted into a DynamicMethod and run; the
// break statement, which finds the loop that encloses it (a for and a while loop that only it
// ends) and is reported (139) outside one; a fixed statement over an array; a using statement;
// and a compound assignment, whose target's index is evaluated once. Then statements in the body
// of a method of a type, found by name as the parser writes them: names of parameters and of
// locals in their blocks; returns out of if/else, try, catch and lock; switch sections; catch
// filters.
using System;
using System.Collections.Generic;
using AssemblyName = System.Reflection.AssemblyName;
using MethodInfo = System.Reflection.MethodInfo;
using System.Reflection.Emit;
using BindingNodes;
using CodeModel;
using Context;
using Data.Options;
using ModelTypes;
using ILWriting;
using ExpressionModel;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.StatementsAndIterators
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
        readonly ModuleBuilder moduleBuilder;
        readonly ModuleCompilation.EmitContext module;
        readonly Loading.AssemblyLoader loader;
        readonly Visitation.EmitContext context;
        readonly TypeInfo intType;

        public StatementTests()
        {
            moduleBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("C5Statements"), AssemblyBuilderAccess.Run).DefineDynamicModule("C5Statements");
            module = new ModuleCompilation.EmitContext(moduleBuilder, null, new Sinks.DiagnosticSink(listener));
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
            return new Int32Literals.Int32Constant(intType, value, SourceLocation.Null);
        }

        CodeNode Assign(BindingNode local, Expression2 value)
        {
            return new Wrappers.ValueWrapper(new Indexing.IndexNode(Read(local), value, SourceLocation.Null));
        }

        // sum = 0; <loop>; return sum; checked, emitted and made a delegate.
        Func<TArg, int> Compile<TArg>(BindingNode sum, CodeNode loop)
        {
            CodeNode body = new Statements.CompositeStatement(new Statements.CompositeStatement(Assign(sum, Int(0)), loop), new ReturnStatements.EmitterBlockBase(Read(sum), SourceLocation.Null));
            Assert.True(body.CanApply(context));
            Assert.Empty(listener.Codes);
            body.Transform(default(Reachability.ExpressionNode));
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
            Func<System.Collections.IEnumerable, int> enumerable = Compile<System.Collections.IEnumerable>(sum, SumEach(new Argument(loader.ImportType(typeof(System.Collections.IEnumerable))), sum, new Rewriting.PassthroughNode(intType, SourceLocation.Null)));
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
            Assert.Equal(1, Compile<int>(sum, new App.Conditions.ConditionRewriter(new CallTargets.CallTarget(new BoolLiterals.BoolNodeBase(module.GetStage().Boolean, true, SourceLocation.Null)), body, SourceLocation.Null))(0));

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
            statement.Transform(default(Reachability.ExpressionNode));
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

        // static R M(A value) { <body> } in a type of the runtime module, defined, emitted and
        // loaded (null when something was reported); names are written as the parser writes them (ScopedResolver).
        Func<TArg, TResult> Method<TArg, TResult>(Action<Targets.AttributeTarget> fill)
        {
            Holder holder = new Holder(module);
            holder.CreateContainer(moduleBuilder);
            TypeInfo argType = loader.ImportType(typeof(TArg));
            Signatures.MethodSignature parameters = new Signatures.MethodSignature(new SignatureParameters.TypeReference[] { new ParameterDeclarations.Argument(new Rewriting.PassthroughNode(argType, SourceLocation.Null), "value", 0, null, SourceLocation.Null) }, new[] { argType });
            GeneratedMethods.MethodBody method = new GeneratedMethods.MethodBody(holder, new Rewriting.PassthroughNode(loader.ImportType(typeof(TResult)), SourceLocation.Null), ModifierFlags.ModifierFlags.PUBLIC | ModifierFlags.ModifierFlags.STATIC, new MemberNames.CacheOptions("M"), parameters, null);
            Targets.AttributeTarget body = new Targets.AttributeTarget(holder, parameters, SourceLocation.Null, 0);
            fill(body);
            method.vWDagmd6Acw(body);
            Assert.True(method.DefineBuilder());
            method.EmitMethodBody();
            if (listener.Codes.Count > 0)
                return null;
            holder.CloseContainer();
            MethodInfo run = holder.Builder.CreateType().GetMethod("M");
            return value => (TResult)run.Invoke(null, new object[] { value });
        }

        Expression2 Name(string name)
        {
            return new Resolvers.ScopedResolver(name, SourceLocation.Null);
        }

        CodeNode Set(string name, Expression2 value)
        {
            return new Wrappers.ValueWrapper(new Indexing.IndexNode(Name(name), value));
        }

        CodeNode Return(Expression2 value)
        {
            return new ReturnStatements.EmitterBlockBase(value, SourceLocation.Null);
        }

        Expression2 Less(Expression2 left, int right)
        {
            return new ExpressionRewriting.BinaryExpression(ExpressionRewriting.BinaryExpression.BinaryOperator.LessThan, left, Int(right));
        }

        // A block in parent holding nodes.
        static EmitNodes.EmitNodeType Block(App.Tree.LayoutNode parent, params CodeNode[] nodes)
        {
            EmitNodes.EmitNodeType block = new EmitNodes.EmitNodeType(parent, SourceLocation.Null, SourceLocation.Null);
            foreach (CodeNode node in nodes)
                block.AppendChild(node);
            return block;
        }

        // <type> name = value; declared in block.
        CodeNode Declare(App.Tree.LayoutNode block, string name, Expression2 value)
        {
            BindingNode local = new BindingNode(block, name, SourceLocation.Null);
            block.ReportError(local);
            App.Traversal.BindingGroup declaration = new App.Traversal.BindingGroup(new Rewriting.PassthroughNode(intType, SourceLocation.Null), local);
            declaration.Binding(value);
            return declaration;
        }

        static void Add(App.Tree.LayoutNode block, params CodeNode[] nodes)
        {
            foreach (CodeNode node in nodes)
                block.AppendChild(node);
        }

        // { int x = 1; value = value + x; } { int x = 20; value = value + x; } return value;
        // Each block sees its own x; a parameter is found and assigned by name. Outside its
        // block a local is not found (103), nor a label (159).
        [Fact]
        public void NamesAreFoundInTheBlocksThatDeclareThem()
        {
            Func<int, int> run = Method<int, int>(body =>
            {
                EmitNodes.EmitNodeType first = Block(body), second = Block(body);
                Add(first, Declare(first, "x", Int(1)), Set("value", new Op(intType, Name("value"), Name("x"), OpCodes.Add)));
                Add(second, Declare(second, "x", Int(20)), Set("value", new Op(intType, Name("value"), Name("x"), OpCodes.Add)));
                Add(body, first, second, Return(Name("value")));
            });
            Assert.Equal(121, run(100));
            Assert.Null(Method<int, int>(body =>
            {
                EmitNodes.EmitNodeType inner = Block(body);
                Add(inner, Declare(inner, "x", Int(1)));
                Add(body, inner, Return(Name("x")));
            }));
            // goto in; { in: return 1; }  a label is not seen outside its block either (159).
            Assert.Null(Method<int, int>(body =>
            {
                EmitNodes.EmitNodeType inner = Block(body);
                Scopes.ScopeEntry label = new Scopes.ScopeEntry("in", inner, SourceLocation.Null);
                inner.Enqueue(label);
                Add(inner, label, Return(Int(1)));
                Add(body, new TypedValues.TypedValue("in", SourceLocation.Null), inner, Return(Int(0)));
            }));
            Assert.Equal(new[] { 103, 159 }, listener.Codes.ToArray());
        }

        // if (value < 0) return 1; else return 2;  try { return value; } finally { } inside
        // a catch of a try and a lock, and in a foreach: a return in a protected block keeps its
        // value and leaves; an if whose branches both return has nothing after it. A return out
        // of a finally block is reported (157).
        [Fact]
        public void ReturnsLeaveTheirBlocksWithTheirValue()
        {
            Func<int, int> branches = Method<int, int>(body => Add(body, new BinaryNodes.BinaryCodeNode(new CallTargets.CallTarget(Less(Name("value"), 0)), Return(Int(1)), Return(Int(2)), SourceLocation.Null)));
            Assert.Equal(new[] { 1, 2 }, new[] { branches(-5), branches(5) });

            Func<int, int> finallyReturn = Method<int, int>(body => Add(body, new IlEmit.EmitNode(Block(body, Return(Name("value"))), Block(body), SourceLocation.Null)));
            Assert.Equal(7, finallyReturn(7));

            // try { throw value; } catch { lock (value) { return 3; } }
            Func<Exception, int> catchReturn = Method<Exception, int>(body =>
            {
                EmitNodes.EmitNodeType handler = Block(body);
                Add(handler, new Scripting.Runtime.TypedCastNode(Name("value"), Block(handler, Return(Int(3))), SourceLocation.Null));
                Add(body, new CodeRewriting.MethodRewriter(Block(body, new Scripting.Runtime.WrappedReference(Name("value"), SourceLocation.Null)), new List<Instructions.Instruction> { new Instructions.Instruction(handler, SourceLocation.Null) }, SourceLocation.Null, false));
            });
            Assert.Equal(3, catchReturn(new Exception()));

            // foreach (int x in value) return x;  the enumerator is disposed on the way out.
            Func<IEnumerable<int>, int> first = Method<IEnumerable<int>, int>(body =>
            {
                BindingNode x = new BindingNode(body, "x", SourceLocation.Null);
                body.ReportError(x);
                Add(body, new CallSites.CallSite(new Rewriting.PassthroughNode(intType, SourceLocation.Null), x, Name("value"), Return(Name("x")), null, SourceLocation.Null), Return(Int(0)));
            });
            Tracked items = new Tracked();
            Assert.Equal(4, first(items));
            Assert.True(items.Disposed);

            Assert.Null(Method<int, int>(body =>
            {
                EmitNodes.EmitNodeType cleanup = Block(body, Return(Int(1)));
                cleanup.Prepare();
                Add(body, new IlEmit.EmitNode(Block(body), cleanup, SourceLocation.Null), Return(Int(0)));
            }));
            Assert.Equal(new[] { 157 }, listener.Codes.ToArray());
        }

        static LabelRewriting.LabelStatement Case(Expression2 value)
        {
            LabelRewriting.LabelStatement label = new LabelRewriting.LabelStatement(value, SourceLocation.Null);
            label.SetIsPinned(true);
            return label;
        }

        // switch (value) { case 1: value = value + 1; goto case 3; case 2: goto default;
        // case 3: value = value + 30; break; default: return 0; } return value;
        // break leaves the switch; a section whose end is reached is reported (163), as is a
        // case value that another section has (152).
        [Fact]
        public void SwitchSectionsJumpAndBreakButDoNotFallThrough()
        {
            Func<int, int> run = Method<int, int>(body =>
            {
                EmitNodes.EmitNodeType sections = Block(body, Case(Int(1)), Set("value", new Op(intType, Name("value"), Int(1), OpCodes.Add)), new UnaryExpressions.UnaryExpression(Int(3), SourceLocation.Null),
                    Case(Int(2)), new NameReferences.NameReference(SourceLocation.Null),
                    Case(Int(3)), Set("value", new Op(intType, Name("value"), Int(30), OpCodes.Add)), new Weaving.Emitters.Branching.BranchEmitter(SourceLocation.Null),
                    Case(null), Return(Int(0)));
                Add(body, new Emitting.IEmitState(Name("value"), sections, SourceLocation.Null), Return(Name("value")));
            });
            Assert.Equal(new[] { 32, 0, 33, 0 }, new[] { run(1), run(2), run(3), run(4) });

            Assert.Null(Method<int, int>(body => Add(body, new Emitting.IEmitState(Name("value"), Block(body, Case(Int(1)), Set("value", Int(5)), Case(Int(2)), Return(Int(1))), SourceLocation.Null), Return(Int(0)))));
            // case 1: return 1; case 1: return 2;  a value a section already has (152).
            Assert.Null(Method<int, int>(body => Add(body, new Emitting.IEmitState(Name("value"), Block(body, Case(Int(1)), Return(Int(1)), Case(Int(1)), Return(Int(2))), SourceLocation.Null), Return(Int(0)))));
            Assert.Equal(new[] { 163, 152 }, listener.Codes.ToArray());
        }

        // try { throw value; } catch (ArgumentException e) when (<filter>) { return 1; } catch { return 2; }
        [Fact]
        public void CatchFilterDecidesWhetherItsClauseHandles()
        {
            Func<Exception, int> Filtered(bool filter)
            {
                return Method<Exception, int>(body =>
                {
                    EmitNodes.EmitNodeType handler = Block(body, Return(Int(1)));
                    Instructions.Instruction filtered = new Instructions.Instruction(handler, SourceLocation.Null);
                    filtered.SetExpression(new Rewriting.PassthroughNode(loader.ImportType(typeof(ArgumentException)), SourceLocation.Null));
                    BindingNode e = new BindingNode(handler, "e", SourceLocation.Null);
                    handler.ReportError(e);
                    filtered.AddBinding(e);
                    filtered.AddEntry(new ArgumentLexing.KeyedEntry(new BoolLiterals.BoolNodeBase(module.GetStage().Boolean, filter, SourceLocation.Null), SourceLocation.Null));
                    List<Instructions.Instruction> clauses = new List<Instructions.Instruction> { filtered, new Instructions.Instruction(Block(body, Return(Int(2))), SourceLocation.Null) };
                    Add(body, new CodeRewriting.MethodRewriter(Block(body, new Scripting.Runtime.WrappedReference(Name("value"), SourceLocation.Null)), clauses, SourceLocation.Null, false));
                });
            }
            Assert.Equal(new[] { 1, 2 }, new[] { Filtered(true)(new ArgumentException()), Filtered(true)(new Exception()) });
            Assert.Equal(2, Filtered(false)(new ArgumentException()));
        }
    }
}
