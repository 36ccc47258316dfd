// Unary operators folded on constants and emitted on values, checked(e) and unchecked(e) around
// a negation and a constant cast, explicit casts folded and emitted, a unary operator on a type
// that has none, the is operator, increments standing as statements on a struct variable's field,
// a struct array element's field set, a checked increment, an enum decremented, the target's
// instance evaluated once by an increment and compound assignments, the implicit conversions of
// constants, null and numeric values, and the element type of new[] { .. }: each built through the
// compiler's nodes, emitted into a DynamicMethod and run where it emits.
using System;
using System.Reflection.Emit;
using CallResolution;
using Context;
using Data.Options;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;
using ExpressionModel;
using UnaryNodes;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;
using Op = UnaryNodes.UnaryNode.UnaryOperator;

namespace DevConsoleLoader.Tests.OperatorExpressions
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own module, resolver and
    /// listener. That is why tests can assert exact code lists without seeing codes left by earlier
    /// tests.
    /// </summary>
    public class UnaryAndCastTests
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the listener already exists
        /// when the sink built there wraps it.
        /// </summary>
        readonly Listener listener = new Listener();
        readonly OptionSet options;
        readonly Pipeline.Stages.PipelineStage stage;
        /// <summary>
        /// Kept so that tests can import DayOfWeek, Meters, Tally and array types through its
        /// loader.
        /// </summary>
        readonly AssemblyResolution.AssemblyResolver resolver;

        public UnaryAndCastTests()
        {
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(UnaryAndCastTests).Assembly.Location });
            resolver.RegisterReferences(module);
            options = new OptionSet(module);
            // The stage supplies the built-in types (Int32, Long, Byte, String and others) that
            // type the constants and arguments below.
            stage = module.GetStage();
        }

        /// <summary>
        /// Fold wraps a typed constant in a unary node, resolves it and reads the value back. A
        /// result that did not fold fails the cast to ValueNode, and a null result fails on
        /// GetValue, so either shows up as an exception in the test.
        /// </summary>
        object Fold(Op op, TypeInfo type, object value)
        {
            Expression2 result = new UnaryNode(op, ValueNode.CreateTypedNode(type, value, SourceLocation.Null), SourceLocation.Null).Resolve(options);
            return ((ValueNode)result).GetValue();
        }

        [Fact]
        public void UnaryOperatorOnConstantFolds()
        {
            // Assert.Equal on two objects compares with Equals, so a boxed long -5 would not match
            // the boxed int -5. These lines check the folded type as well as the value, for
            // example -4L for a negated uint.
            Assert.Equal(-5, Fold(Op.UnaryNegation, stage.Int32, 5));
            Assert.Equal(false, Fold(Op.LogicalNot, stage.Boolean, true));
            // A byte operand is promoted to int before ~.
            Assert.Equal(~(int)7, Fold(Op.OnesComplement, stage.Byte, (byte)7));
            // A uint negated is a long.
            Assert.Equal(-4L, Fold(Op.UnaryNegation, stage.UInt, 4u));
        }

        [Fact]
        public void UnaryOperatorIsEmittedAndRunInCheckedAndUncheckedContexts()
        {
            // Negating a non-constant int keeps the type int, and running it with 7 gives -7.
            Expression2 negate = new UnaryNode(Op.UnaryNegation, new Argument(stage.Int32), SourceLocation.Null).Resolve(options);
            Assert.Same(stage.Int32, negate.Type);
            Assert.Equal(-7, Compile<int, int>(negate)(7));
            // A uint operand is not promoted before ~, so ~7u stays uint, unlike the byte case
            // that is folded to int.
            Assert.Equal(~7u, Compile<uint, uint>(new UnaryNode(Op.OnesComplement, new Argument(stage.UInt), SourceLocation.Null).Resolve(options))(7u));
            // Wrapped in ConversionNode, the negation throws on overflow: int.MinValue has no
            // positive int counterpart. Wrapped in CastNode, the same negation wraps back to
            // int.MinValue.
            Func<int, int> checkedNegate = Compile<int, int>(new Conversions.ConversionNode(new UnaryNode(Op.UnaryNegation, new Argument(stage.Int32), SourceLocation.Null), SourceLocation.Null).Resolve(options));
            Assert.Equal(-3, checkedNegate(3));
            Assert.Throws<OverflowException>(() => checkedNegate(int.MinValue));
            Func<int, int> uncheckedNegate = Compile<int, int>(new Casts.CastNode(new UnaryNode(Op.UnaryNegation, new Argument(stage.Int32), SourceLocation.Null), SourceLocation.Null).Resolve(options));
            Assert.Equal(int.MinValue, uncheckedNegate(int.MinValue));
            // checked((int)x) of a long that does not fit.
            Func<long, int> checkedCast = Compile<long, int>(new Conversions.ConversionNode(new CallResolver(new Argument(stage.Int32), new Argument(stage.Long), SourceLocation.Null), SourceLocation.Null).Resolve(options));
            // -5 fits in int and converts. long.MaxValue is above int.MaxValue, so the conversion
            // throws instead of truncating.
            Assert.Equal(-5, checkedCast(-5L));
            Assert.Throws<OverflowException>(() => checkedCast(long.MaxValue));
        }

        [Fact]
        public void ExplicitCastFoldsOrIsEmittedAndRun()
        {
            // A CallResolver over a target type and an operand acts as the cast here. The constant
            // 3.7 folds to the int 3, truncated toward zero.
            Expression2 folded = new CallResolver(new Argument(stage.Int32), ValueNode.CreateTypedNode(stage.Double, 3.7, SourceLocation.Null), SourceLocation.Null).Resolve(options);
            Assert.Equal(3, ((ValueNode)folded).GetValue());
            // The same cast on a non-constant double is emitted and truncates at run time, so 3.7
            // gives 3.
            Expression2 truncate = new CallResolver(new Argument(stage.Int32), new Argument(stage.Double), SourceLocation.Null).Resolve(options);
            Assert.Equal(3, Compile<double, int>(truncate)(3.7));
            // Casting an int to object boxes it. The boxed 5 then equals the expected 5 through
            // Equals.
            Expression2 box = new CallResolver(new Argument(stage.Object), new Argument(stage.Int32), SourceLocation.Null).Resolve(options);
            Assert.Equal(5, Compile<int, object>(box)(5));
        }

        /// <summary>
        /// A value type whose only conversion is explicit to int. It is used both for the
        /// user-defined conversion and for field writes that must reach the original storage, not a
        /// copy.
        /// </summary>
        public struct Meters
        {
            public int Value;

            public static explicit operator int(Meters meters)
            {
                return meters.Value;
            }
        }

        [Fact]
        public void EnumAndUserDefinedConversionsAreEmittedAndRun()
        {
            // DayOfWeek is imported through the resolver's loader so that casts can name it as a
            // target or source type.
            TypeInfo day = resolver.GetLoader().ImportType(typeof(DayOfWeek));
            Expression2 toEnum = new CallResolver(new Argument(day), new Argument(stage.Long), SourceLocation.Null).Resolve(options);
            Assert.Same(day, toEnum.Type);
            // Wednesday is 3 in DayOfWeek, so the long 3 converts to Wednesday. Friday is 5, so
            // converting to byte gives 5.
            Assert.Equal(DayOfWeek.Wednesday, Compile<long, DayOfWeek>(toEnum)(3L));
            Assert.Equal(5, Compile<DayOfWeek, byte>(new CallResolver(new Argument(stage.Byte), new Argument(day), SourceLocation.Null).Resolve(options))(DayOfWeek.Friday));
            // (long)meters calls the operator that gives an int, then widens it.
            Expression2 toLong = new CallResolver(new Argument(stage.Long), new Argument(resolver.GetLoader().ImportType(typeof(Meters))), SourceLocation.Null).Resolve(options);
            Assert.Equal(42L, Compile<Meters, long>(toLong)(new Meters { Value = 42 }));
        }

        [Fact]
        public void WrittenTypeOperandsResolve()
        {
            // typeof(string) is emitted and run; sizeof(double) folds to 8.
            Expression2 typeOf = new ArgumentWrappers.ArgumentWrapper(new Rewriting.PassthroughNode(stage.String, SourceLocation.Null), SourceLocation.Null).Resolve(options);
            // typeof yields the same Type object on every call, so Assert.Same proves the emitted
            // token resolves to string's runtime type.
            Assert.Same(typeof(string), Compile<object, Type>(typeOf)(null));
            Expression2 size = new TypedNodes.TypedNode(new Rewriting.PassthroughNode(stage.Double, SourceLocation.Null), SourceLocation.Null).Resolve(options);
            Assert.Equal(8, ((ValueNode)size).GetValue());
        }

        // A new exception, as the value a throw statement throws.
        class NewException : Expression2
        {
            /// <summary>
            /// The runtime exception type whose public parameterless constructor Emit calls. It
            /// defaults to InvalidOperationException when none is given.
            /// </summary>
            readonly System.Type thrown;

            /// <summary>
            /// type is the compiler-side type the node reports, set apart from the runtime type
            /// actually constructed.
            /// </summary>
            public NewException(TypeInfo type, System.Type thrown = null)
            {
                Type = type;
                this.thrown = thrown ?? typeof(InvalidOperationException);
            }

            public override void Emit(ILWriter writer)
            {
                // Emit only pushes a new instance. The throw or conversion around this node
                // decides what happens to it.
                writer.Emit(OpCodes.Newobj, thrown.GetConstructor(System.Type.EmptyTypes));
            }
        }

        /// <summary>
        /// Runs Generate on a statement node instead of emitting an expression, in a void method
        /// with one TArg parameter. The appended ret ends the method when the statement falls
        /// through without throwing.
        /// </summary>
        static Action<TArg> CompileStatement<TArg>(CodeModel.CodeNode statement)
        {
            DynamicMethod method = new DynamicMethod("c4", null, new[] { typeof(TArg) });
            ILGenerator il = method.GetILGenerator();
            statement.Generate(new ILWriter(null, il, null, null));
            il.Emit(OpCodes.Ret);
            return (Action<TArg>)method.CreateDelegate(typeof(Action<TArg>));
        }

        /// <summary>
        /// Typed int constants used as case labels, indexes and operands.
        /// </summary>
        Expression2 Int(int value)
        {
            return ValueNode.CreateTypedNode(stage.Int32, value, SourceLocation.Null);
        }

        [Fact]
        public void GotoCaseAndGotoDefaultJumpToTheirSections()
        {
            // The context pairs options.Inner with a void return type. CanApply checks statements
            // against it, and any rejection adds a code to the listener.
            Visitation.EmitContext context = new Visitation.EmitContext(options.Inner, null, stage.Void);
            // switch (x) { case 1: goto case 3; case 2: goto default; case 3: throw new ArgumentException(); default: throw new InvalidOperationException(); }
            EmitNodes.EmitNodeType block = new EmitNodes.EmitNodeType(null, SourceLocation.Null, SourceLocation.Null);
            // The block alternates labels and statements: each LabelStatement with a value opens a
            // case section, and the one with null opens the default section.
            block.AppendChild(new LabelRewriting.LabelStatement(Int(1), SourceLocation.Null));
            block.AppendChild(new UnaryExpressions.UnaryExpression(Int(3), SourceLocation.Null));
            block.AppendChild(new LabelRewriting.LabelStatement(Int(2), SourceLocation.Null));
            block.AppendChild(new NameReferences.NameReference(SourceLocation.Null));
            block.AppendChild(new LabelRewriting.LabelStatement(Int(3), SourceLocation.Null));
            block.AppendChild(new Throws.ThrowNode(new NewException(stage.StageNodeAe, typeof(ArgumentException)), SourceLocation.Null));
            block.AppendChild(new LabelRewriting.LabelStatement(null, SourceLocation.Null));
            block.AppendChild(new Throws.ThrowNode(new NewException(stage.StageNodeAe), SourceLocation.Null));
            // The switch value is the method's int parameter, and the sections come from the block
            // built above.
            Emitting.IEmitState statement = new Emitting.IEmitState(new Argument(stage.Int32), block, SourceLocation.Null);
            // Every statement test here calls CanApply first and only then generates code.
            Assert.True(statement.CanApply(context));
            Action<int> run = CompileStatement<int>(statement);
            // run(1) jumps to case 3, which throws ArgumentException. run(2) jumps to default,
            // which throws InvalidOperationException. The different exception types show which
            // section ran.
            Assert.Throws<ArgumentException>(() => run(1));
            Assert.Throws<InvalidOperationException>(() => run(2));
            // goto case outside a switch, and an expression that cannot stand as a statement.
            Assert.False(new UnaryExpressions.UnaryExpression(Int(3), SourceLocation.Null).CanApply(context));
            Assert.False(new Delegates.DelegateBox(Int(3)).CanApply(context));
            Assert.Equal(new[] { 153, 201 }, listener.Codes.ToArray());
        }

        [Fact]
        public void LockReleasesTheMonitorWhenItsBodyThrows()
        {
            Visitation.EmitContext context = new Visitation.EmitContext(options.Inner, null, stage.Void);
            // The body always throws, so the test exercises only the exit path through the
            // exception.
            Scripting.Runtime.TypedCastNode statement = new Scripting.Runtime.TypedCastNode(new Argument(stage.Object), new Throws.ThrowNode(new NewException(stage.StageNodeAe), SourceLocation.Null), SourceLocation.Null);
            Assert.True(statement.CanApply(context));
            Action<object> run = CompileStatement<object>(statement);
            object locked = new object();
            Assert.Throws<InvalidOperationException>(() => run(locked));
            // Monitor.IsEntered tests the current thread, which ran the statement. false means the
            // monitor taken on the argument was released even though the body threw.
            Assert.False(System.Threading.Monitor.IsEntered(locked));
            // A value type has no monitor.
            Assert.False(new Scripting.Runtime.TypedCastNode(new Argument(stage.Int32), new Throws.ThrowNode(null, SourceLocation.Null), SourceLocation.Null).CanApply(context));
            Assert.Equal(new[] { 185 }, listener.Codes.ToArray());
        }

        [Fact]
        public void DefaultLiteralAndThrowExpressionTakeTheTypeTheyAreUsedAs()
        {
            // The resolved NewArrayNode converted to int emits int's default value, so the run
            // gives 0.
            Expression2 zero = BindingSupport.ExpressionBuilder.Convert(options, new NewArrays.NewArrayNode(SourceLocation.Null).Resolve(options), stage.Int32, SourceLocation.Null);
            Assert.Equal(0, Compile<object, int>(zero)(null));
            // Converting the throw to string satisfies the type, but the exception is raised
            // before any string exists, so the call throws InvalidOperationException.
            Expression2 thrown = new ThrowExpressions.ArrayNode(new NewException(stage.StageNodeAe), SourceLocation.Null).Resolve(options);
            Func<object, string> run = Compile<object, string>(BindingSupport.ExpressionBuilder.Convert(options, thrown, stage.String, SourceLocation.Null));
            Assert.Throws<InvalidOperationException>(() => run(null));
        }

        [Fact]
        public void ArrayWithWrittenSizeIsCreated()
        {
            // new int[n][] with a long n: n arrays of int arrays.
            Text.Chaining.Fragment rank = Text.Chaining.Fragment.Create(1, SourceLocation.Null);
            // Two chained fragments, each made with 1, stand for the two bracket pairs of the
            // int[n][] written in the test comment.
            rank.SetNext(Text.Chaining.Fragment.Create(1, SourceLocation.Null));
            Calls.CallNode creation = new Calls.CallNode(new Rewriting.PassthroughNode(stage.Int32, SourceLocation.Null), new System.Collections.Generic.List<Expression2> { new Argument(stage.Long) }, rank, null, SourceLocation.Null);
            creation.SetExplicit(true);
            Func<long, int[][]> run = Compile<long, int[][]>(creation.Resolve(options));
            // A size of 3 gives an outer array of 3 elements. A size too large for an array length
            // throws OverflowException instead of being cut down.
            Assert.Equal(3, run(3L).Length);
            Assert.Throws<OverflowException>(() => run(long.MaxValue));
        }

        [Fact]
        public void IsTestsTheTypeAndGivesTheDeclaredVariable()
        {
            // o is int x ? x : -1
            BindingNodes.BindingNode x = new BindingNodes.BindingNode((App.Tree.LayoutNode)null, "x", SourceLocation.Null);
            // The test checks the object argument against int. AddBinding attaches x, so a match
            // leaves the unboxed value in x for the true branch.
            CallNodes.CallNode test = new CallNodes.CallNode(new Argument(stage.Object), new Rewriting.PassthroughNode(stage.Int32, SourceLocation.Null), SourceLocation.Null);
            test.AddBinding(x);
            Func<object, int> run = Compile<object, int>(new Invocations.InvocationNode(new CallTargets.CallTarget(test), x.CreateReference(options, SourceLocation.Null), Int(-1), SourceLocation.Null).Resolve(options));
            Assert.Equal(5, run(5));
            Assert.Equal(-1, run("5"));
            // A boxed 5 matches and gives 5. The string "5" and null are not ints, so both take
            // the -1 branch.
            Assert.Equal(-1, run(null));
            // o is System.Text.StringBuilder, o is int.MaxValue: a name is the type or constant it names
            Expression2 builder = new ConditionalNodes.ConditionalNode(new ConditionalNodes.ConditionalNode(new Resolvers.ScopedResolver("System", SourceLocation.Null), "Text", SourceLocation.Null), "StringBuilder", SourceLocation.Null);
            Assert.True(Compile<object, bool>(new CallNodes.CallNode(new Argument(stage.Object), builder, SourceLocation.Null).Resolve(options))(new System.Text.StringBuilder()));
            Expression2 max = new ConditionalNodes.ConditionalNode(new Rewriting.PassthroughNode(stage.Int32, SourceLocation.Null), "MaxValue", SourceLocation.Null);
            Func<object, bool> isMax = Compile<object, bool>(new CallNodes.CallNode(new Argument(stage.Object), max, SourceLocation.Null).Resolve(options));
            // int.MaxValue resolves to a constant, so the test compares the value: int.MaxValue
            // matches and 3 does not.
            Assert.Equal(new[] { true, false }, new[] { isMax(int.MaxValue), isMax(3) });
        }

        [Fact]
        public void FieldOfStructVariableIsSetAndIncrementedAsStatements()
        {
            // m.Value = n; m.Value++; return m.Value;
            Visitation.EmitContext context = new Visitation.EmitContext(options.Inner, null, null);
            // m is a local of the struct type Meters. value builds a new node for each of the
            // three uses, so no node appears twice in the tree.
            BindingNodes.BindingNode m = new BindingNodes.BindingNode((App.Tree.LayoutNode)null, "m", SourceLocation.Null) { Type = resolver.GetLoader().ImportType(typeof(Meters)) };
            Func<Expression2> value = () => new ConditionalNodes.ConditionalNode(m.CreateReference(context, SourceLocation.Null), "Value", SourceLocation.Null);
            CodeModel.CodeNode body = new Statements.CompositeStatement(new Statements.CompositeStatement(
                new Wrappers.ValueWrapper(new Indexing.IndexNode(value(), new Argument(stage.Int32), SourceLocation.Null)),
                new Wrappers.ValueWrapper(new IncrementOperators.NumericNode((IncrementOperators.NumericNode.NumericKind)2, value(), SourceLocation.Null))),
                new ReturnStatements.EmitterBlockBase(value(), SourceLocation.Null));
            Assert.True(body.CanApply(context));
            DynamicMethod method = new DynamicMethod("c4", typeof(int), new[] { typeof(int) });
            body.Generate(new ILWriter(null, method.GetILGenerator(), null, null));
            // Called with 7: Value is set to 7, incremented to 8 and returned. If the set or the
            // increment had landed on a copy of m, the result would not be 8.
            Assert.Equal(8, ((Func<int, int>)method.CreateDelegate(typeof(Func<int, int>)))(7));
        }

        [Fact]
        public void FieldOfStructElementIsSet()
        {
            // a[0].Value = 7 for an array of a struct type
            Compilation.NodeList index = new Compilation.NodeList(1);
            // A one-item index list holding the constant 0, for a[0].
            index.Add(new Ast.ListItem(Int(0)));
            Expression2 element = new App.Lookup.ProxyNode(new Argument(resolver.GetLoader().ImportType(typeof(Meters[]))), index, SourceLocation.Null);
            Expression2 store = new Indexing.IndexNode(new ConditionalNodes.ConditionalNode(element, "Value", SourceLocation.Null), Int(7), SourceLocation.Null).Resolve(options);
            Meters[] array = new Meters[1];
            Assert.Equal(7, Compile<Meters[], int>(store)(array));
            // The assignment's value, 7, is also the method's result. array[0].Value being 7 shows
            // the element itself was changed, not a copy of it.
            Assert.Equal(7, array[0].Value);
        }

        [Fact]
        public void CheckedIncrementThatOverflowsThrowsAndEnumIsDecremented()
        {
            // checked(++a[0]) for a byte array
            Compilation.NodeList index = new Compilation.NodeList(1);
            index.Add(new Ast.ListItem(Int(0)));
            Expression2 element = new App.Lookup.ProxyNode(new Argument(resolver.GetLoader().ImportType(typeof(byte[]))), index, SourceLocation.Null);
            Func<byte[], byte> run = Compile<byte[], byte>(new Conversions.ConversionNode(new IncrementOperators.NumericNode(IncrementOperators.NumericNode.NumericKind.Zero, element, SourceLocation.Null), SourceLocation.Null).Resolve(options));
            byte[] array = { 5 };
            // 5 becomes 6. At 255 the next value is outside byte's range, so the checked increment
            // throws instead of wrapping to 0.
            Assert.Equal(6, run(array));
            array[0] = 255;
            Assert.Throws<OverflowException>(() => run(array));
            // --d[0] for an array of an enum, in its underlying type
            Compilation.NodeList first = new Compilation.NodeList(1);
            first.Add(new Ast.ListItem(Int(0)));
            Expression2 day = new App.Lookup.ProxyNode(new Argument(resolver.GetLoader().ImportType(typeof(DayOfWeek[]))), first, SourceLocation.Null);
            // Tuesday is 2 and Monday is 1, so decrementing in the underlying type turns Tuesday
            // into Monday.
            Assert.Equal(DayOfWeek.Monday, Compile<DayOfWeek[], DayOfWeek>(new IncrementOperators.NumericNode(IncrementOperators.NumericNode.NumericKind.One, day, SourceLocation.Null).Resolve(options))(new[] { DayOfWeek.Tuesday }));
        }

        /// <summary>
        /// Self counts its calls, which lets the test see how many times the instance expression
        /// was evaluated.
        /// </summary>
        public class Tally
        {
            public int Value;
            /// <summary>
            /// Both the array and the list start with one element, so index 0 is valid for the
            /// compound assignments.
            /// </summary>
            public int[] Values = new int[1];
            public System.Collections.Generic.List<int> Items = new System.Collections.Generic.List<int> { 0 };
            public int Calls;

            public Tally Self()
            {
                Calls++;
                return this;
            }
        }

        [Fact]
        public void IncrementAndCompoundAssignmentEvaluateTheInstanceOnce()
        {
            // t.Self().Value++, t.Self().Value += 5, t.Self().Values[0] += 5, t.Self().Items[0] += 5
            TypeInfo tally = resolver.GetLoader().ImportType(typeof(Tally));
            // member builds t.Self().name, calling Self with an empty argument list. element adds
            // [0] to that.
            Func<string, Expression2> member = name => new ConditionalNodes.ConditionalNode(new Bindings.BindingNode(new ConditionalNodes.ConditionalNode(new Argument(tally), "Self", SourceLocation.Null), new Compilation.NodeList(0)), name, SourceLocation.Null);
            Func<string, Expression2> element = name =>
            {
                Compilation.NodeList index = new Compilation.NodeList(1);
                index.Add(new Ast.ListItem(Int(0)));
                return new App.Lookup.ProxyNode(member(name), index, SourceLocation.Null);
            };
            // Each call builds target += 5 and compiles it separately, so each target is run
            // exactly once.
            Func<Expression2, Func<Tally, int>> addFive = target => Compile<Tally, int>(new Arithmetic.ArithmeticNode(ExpressionRewriting.BinaryExpression.BinaryOperator.Addition, target, Int(5)).Resolve(options));
            Tally counted = new Tally();
            // The postfix increment returns the old value 0 and leaves Value at 1. Adding 5 then
            // gives 6, while Values[0] and Items[0] each go from 0 to 5.
            Assert.Equal(0, Compile<Tally, int>(new IncrementOperators.NumericNode((IncrementOperators.NumericNode.NumericKind)2, member("Value"), SourceLocation.Null).Resolve(options))(counted));
            Assert.Equal(6, addFive(member("Value"))(counted));
            Assert.Equal(5, addFive(element("Values"))(counted));
            Assert.Equal(5, addFive(element("Items"))(counted));
            Assert.Equal(new[] { 6, 5, 5 }, new[] { counted.Value, counted.Values[0], counted.Items[0] });
            // Four compiled expressions each ran once, so 4 calls means Self was evaluated once
            // per expression. Reading and storing through separate evaluations would push the
            // count above 4.
            Assert.Equal(4, counted.Calls);
        }

        [Fact]
        public void ConstantsAndNullConvertImplicitlyWhereTheyFit()
        {
            // byte b = 14; string s = null; checked((byte)300) is reported, unchecked((byte)300) wraps.
            Assert.Equal((byte)14, ((ValueNode)BindingSupport.ExpressionBuilder.Convert(options, Int(14), stage.Byte, SourceLocation.Null)).GetValue());
            // The non-negative long constant 5 converts implicitly to ulong as 5UL.
            Assert.Equal(5UL, ((ValueNode)BindingSupport.ExpressionBuilder.Convert(options, new Int64Literals.Int64Constant(stage.Long, 5, SourceLocation.Null), stage.ULong, SourceLocation.Null)).GetValue());
            // null converts to string, and the compiled method returns null.
            Assert.Null(Compile<object, string>(BindingSupport.ExpressionBuilder.Convert(options, new Diagnostics.DiagnosticWriter(SourceLocation.Null), stage.String, SourceLocation.Null))(null));
            // Unchecked, 300 wraps modulo 256: 300 - 256 = 44.
            Assert.Equal((byte)44, ((ValueNode)new Casts.CastNode(new CallResolver(new Argument(stage.Byte), Int(300), SourceLocation.Null), SourceLocation.Null).Resolve(options)).GetValue());
            Assert.Empty(listener.Codes);
            // The checked conversion of 300 to byte adds one code, and its result is not used.
            new Conversions.ConversionNode(new CallResolver(new Argument(stage.Byte), Int(300), SourceLocation.Null), SourceLocation.Null).Resolve(options);
            Assert.Equal(new[] { 221 }, listener.Codes.ToArray());
        }

        [Fact]
        public void ValuesConvertImplicitlyOnlyToTypesThatHoldEveryValue()
        {
            // short s = b; for a byte b, while short t = c; for a char c is reported.
            Func<byte, short> widened = Compile<byte, short>(BindingSupport.ExpressionBuilder.Convert(options, new Argument(stage.Byte), stage.Short, SourceLocation.Null));
            // A byte 200 widens to the short 200 without a diagnostic.
            Assert.Equal((short)200, widened(200));
            Assert.Empty(listener.Codes);
            // char ranges up to 65535, which short cannot hold, so the conversion gives null and
            // adds a code.
            Assert.Null(BindingSupport.ExpressionBuilder.Convert(options, new Argument(stage.Char), stage.Short, SourceLocation.Null));
            Assert.NotEmpty(listener.Codes);
        }

        [Fact]
        public void ImplicitlyTypedArrayTakesTheTypeTheOtherElementsConvertTo()
        {
            // new[] { 1, 2L } and new[] { o, null }
            Blocks.CompiledBlock numbers = new Blocks.CompiledBlock(new System.Collections.Generic.List<Expression2> { Int(1), new Int64Literals.Int64Constant(stage.Long, 2, SourceLocation.Null) }, SourceLocation.Null);
            // 1 converts to long but 2L does not convert to int, so the element type is long and
            // the result is { 1L, 2L }.
            Assert.Equal(new[] { 1L, 2L }, Compile<object, long[]>(new App.InitializedCreations.ExpressionRewriter(Text.Chaining.Fragment.Create(1, SourceLocation.Null), numbers, SourceLocation.Null).Resolve(options))(null));
            Blocks.CompiledBlock objects = new Blocks.CompiledBlock(new System.Collections.Generic.List<Expression2> { new Argument(stage.Object), new Diagnostics.DiagnosticWriter(SourceLocation.Null) }, SourceLocation.Null);
            // null converts to object, so the array is object[]. Called with 3, it gives the boxed
            // 3 followed by null.
            Assert.Equal(new object[] { 3, null }, Compile<object, object[]>(new App.InitializedCreations.ExpressionRewriter(Text.Chaining.Fragment.Create(1, SourceLocation.Null), objects, SourceLocation.Null).Resolve(options))(3));
        }

        [Fact]
        public void UnaryOperatorOnTypeWithoutOneIsReported()
        {
            // Negating a string constant and negating a ulong value both resolve to null. Each
            // adds the same code, giving two equal entries.
            Assert.Null(new UnaryNode(Op.UnaryNegation, ValueNode.CreateTypedNode(stage.String, "text", SourceLocation.Null), SourceLocation.Null).Resolve(options));
            Assert.Null(new UnaryNode(Op.UnaryNegation, new Argument(stage.ULong), SourceLocation.Null).Resolve(options));
            Assert.Equal(new[] { 23, 23 }, listener.Codes.ToArray());
        }
    }
}
