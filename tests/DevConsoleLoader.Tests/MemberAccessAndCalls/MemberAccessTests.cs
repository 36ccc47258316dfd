// Member access (ConditionalNode) on imported framework types: a static field, a static property
// and a constant read through a type name, a namespace-qualified static call, an instance method call
// whose result's property is read and a sealed class's method (a null receiver throws), each
// resolved, emitted into a DynamicMethod and run; an unknown member reported with its code; a
// property assigned an assignment's value and compound-assigned; ref and out arguments; a generic
// method given its type arguments; the most specific overload; a params method given an array or its
// elements; omitted optional parameters; and the conditional and null-coalescing nodes the parser
// builds.
using System;
using Ast;
using Compilation;
using ConditionalNodes;
using Context;
using Data.Options;
using ModelTypes;
using ExpressionModel;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.MemberAccessAndCalls
{
    /// <summary>
    /// A sealed class with one instance method, called through its imported type to check the
    /// receiver's null check.
    /// </summary>
    public sealed class SealedProbe
    {
        public int Answer() { return 42; }
    }

    public class MemberAccessTests
    {
        /// <summary>
        /// A single location shared by every node the tests build.
        /// </summary>
        static readonly SourceLocation At = SourceLocation.Null;

        /// <summary>
        /// Collects each reported code; xUnit makes a new instance for each test, so every test
        /// starts with an empty list.
        /// </summary>
        readonly Listener listener = new Listener();
        readonly ModuleCompilation.EmitContext module;
        readonly AssemblyResolution.AssemblyResolver resolver;

        /// <summary>
        /// Builds a module whose diagnostics go to the listener, then a resolver over this test
        /// assembly whose references are registered with the module before any node resolves.
        /// </summary>
        public MemberAccessTests()
        {
            module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            resolver = new AssemblyResolution.AssemblyResolver(module, new[] { typeof(MemberAccessTests).Assembly.Location });
            resolver.RegisterReferences(module);
        }

        /// <summary>
        /// Turns a CLR type into the compiler's TypeInfo through the resolver's loader.
        /// </summary>
        TypeInfo Import(Type type)
        {
            return resolver.GetLoader().ImportType(type);
        }

        /// <summary>
        /// Wraps each value as a plain ListItem to form a call's argument list; ref and out items
        /// are added afterwards with their kind.
        /// </summary>
        static NodeList Arguments(params Expression2[] values)
        {
            NodeList list = new NodeList(values.Length);
            foreach (Expression2 value in values)
                list.Add(new ListItem(value));
            return list;
        }

        [Fact]
        public void StaticFieldAndPropertyAreReadThroughTheTypeName()
        {
            // string.Empty is a static field read through the type name, and it resolves to a
            // ComponentBase node.
            Expression2 empty = new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(string)), At), "Empty", At).Resolve(new OptionSet(module));
            Assert.IsType<Components.ComponentBase>(empty);
            Assert.Equal("", Compile<object, string>(empty)(null));
            Expression2 newLine = new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(Environment)), At), "NewLine", At).Resolve(new OptionSet(module));
            // Environment.NewLine resolves to a property accessor typed as the stage's string.
            Assert.IsType<PropertyBinding.PropertyAccessor>(newLine);
            Assert.Same(module.GetStage().String, newLine.Type);
            Assert.Equal(Environment.NewLine, Compile<object, string>(newLine)(null));
            // A constant has no storage: it is its value.
            Expression2 max = new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(int)), At), "MaxValue", At).Resolve(new OptionSet(module));
            // int.MaxValue is a constant, so the emitted code yields 2147483647 directly.
            Assert.Equal(int.MaxValue, Compile<object, int>(max)(null));
            Assert.Empty(listener.Codes);
        }

        [Fact]
        public void NamespaceQualifiedStaticMethodIsCalled()
        {
            // System.Math.Max(2, 7)
            TypeInfo intType = module.GetStage().Int32;
            // System.Math.Max: a scoped resolver for the name System, then member Math, then
            // member Max.
            Expression2 max = new ConditionalNode(new ConditionalNode(new Resolvers.ScopedResolver("System", At), "Math", At), "Max", At);
            // Wrapping the access in a BindingNode with 2 and 7 makes it a call; the int overload
            // is chosen, so the call is typed int and returns 7.
            Expression2 call = new Bindings.BindingNode(max, Arguments(new Int32Literals.Int32Constant(intType, 2, At), new Int32Literals.Int32Constant(intType, 7, At))).Resolve(new OptionSet(module));
            Assert.Equal(new int[0], listener.Codes.ToArray());
            Assert.Same(intType, call.Type);
            Assert.Equal(7, Compile<object, int>(call)(null));
        }

        [Fact]
        public void InstanceMethodIsCalledAndItsResultsPropertyRead()
        {
            // b.Append(42).Length
            Expression2 append = new Bindings.BindingNode(new ConditionalNode(new Argument(Import(typeof(System.Text.StringBuilder))), "Append", At), Arguments(new Int32Literals.Int32Constant(module.GetStage().Int32, 42, At)));
            // The Argument stands for the StringBuilder parameter; Append(42) returns a builder,
            // whose Length is then read.
            Expression2 length = new ConditionalNode(append, "Length", At).Resolve(new OptionSet(module));
            Assert.Empty(listener.Codes);
            Assert.Same(module.GetStage().Int32, length.Type);
            System.Text.StringBuilder text = new System.Text.StringBuilder("a");
            // "a" with "42" appended is "a42", length 3, and the append is seen on the builder
            // passed in.
            Assert.Equal(3, Compile<System.Text.StringBuilder, int>(length)(text));
            Assert.Equal("a42", text.ToString());
            // A method of a sealed class is still called with the receiver checked for null.
            Expression2 answer = new Bindings.BindingNode(new ConditionalNode(new Argument(Import(typeof(SealedProbe))), "Answer", At), null).Resolve(new OptionSet(module));
            Assert.Equal(42, Compile<SealedProbe, int>(answer)(new SealedProbe()));
            // A null receiver throws NullReferenceException even though the class is sealed.
            Assert.Throws<NullReferenceException>(() => Compile<SealedProbe, int>(answer)(null));
        }

        [Fact]
        public void UnknownMemberAndInstanceMemberThroughTypeAreReported()
        {
            TypeInfo builder = Import(typeof(System.Text.StringBuilder));
            // Calling a member the type lacks reports code 117 and resolves to null.
            Assert.Null(new Bindings.BindingNode(new ConditionalNode(new Argument(builder), "Missing", At), null).Resolve(new OptionSet(module)));
            // Reading the instance property Length through the type name reports code 120 and
            // resolves to null.
            Assert.Null(new ConditionalNode(new Rewriting.PassthroughNode(builder, At), "Length", At).Resolve(new OptionSet(module)));
            // The codes arrive in the order the two resolves ran.
            Assert.Equal(new[] { 117, 120 }, listener.Codes.ToArray());
        }

        [Fact]
        public void PropertyTakesAnAssignmentsValueAndACompoundAssignment()
        {
            // b.Capacity = (b.Length = 1), then b.Length += 2
            TypeInfo builder = Import(typeof(System.Text.StringBuilder));
            // Gives each expression its own Length access node, so the two expressions share no
            // node.
            Func<Expression2> length = () => new ConditionalNode(new Argument(builder), "Length", At);
            // Here an IndexNode is an assignment: Capacity = (Length = 1), whose value is the
            // inner assignment's value, 1.
            Expression2 assign = new Indexing.IndexNode(new ConditionalNode(new Argument(builder), "Capacity", At), new Indexing.IndexNode(length(), new Int32Literals.Int32Constant(module.GetStage().Int32, 1, At), At), At).Resolve(new OptionSet(module));
            // An Addition ArithmeticNode over Length and 2 is the compound assignment Length += 2.
            Expression2 compound = new Arithmetic.ArithmeticNode(ExpressionRewriting.BinaryExpression.BinaryOperator.Addition, length(), new Int32Literals.Int32Constant(module.GetStage().Int32, 2, At)).Resolve(new OptionSet(module));
            System.Text.StringBuilder text = new System.Text.StringBuilder("abc");
            Assert.Equal(1, Compile<System.Text.StringBuilder, int>(assign)(text));
            // Setting Length to 1 cuts "abc" down to "a".
            Assert.Equal("a", text.ToString());
            Assert.Equal(3, Compile<System.Text.StringBuilder, int>(compound)(text));
            // Raising Length from 1 to 3 pads with two '\0' characters, and the expression's value
            // is the new length, 3.
            Assert.Equal("a\0\0", text.ToString());
        }

        [Fact]
        public void GenericMethodTakesItsWrittenTypeArguments()
        {
            // Enumerable.Empty<int>()
            TypeArgumentLists.TypeGroup typeArguments = new TypeArgumentLists.TypeGroup(new Syntax.ExpressionNode[] { new Rewriting.PassthroughNode(module.GetStage().Int32, At) });
            // The type group carries int as the written type argument, so the generic Empty is
            // given int; the argument list is empty.
            Expression2 call = new Bindings.BindingNode(new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(System.Linq.Enumerable)), At), "Empty", typeArguments, At), Arguments()).Resolve(new OptionSet(module));
            Assert.Empty(listener.Codes);
            // Enumerable.Empty<int>() gives an empty sequence.
            Assert.Empty(Compile<object, System.Collections.Generic.IEnumerable<int>>(call)(null));
        }

        /// <summary>
        /// Holds a field to pass by ref and a static method with optional parameters.
        /// </summary>
        public class Box
        {
            public int Value;

            /// <summary>
            /// Both factor and day have defaults, so a call may give only value.
            /// </summary>
            public static string Scaled(int value, int factor = 3, DayOfWeek day = DayOfWeek.Friday)
            {
                return value * factor + " " + day;
            }
        }

        [Fact]
        public void MostSpecificOverloadIsChosen()
        {
            // Math.Max(1, 2L): the overloads of long, ulong, float, double and decimal fit; long wins
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            // The arguments are the int 1 and the long 2, so only overloads whose parameters both
            // accept a long fit.
            Expression2 call = new Bindings.BindingNode(new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(Math)), At), "Max", At), Arguments(new Int32Literals.Int32Constant(stage.Int32, 1, At), new Int64Literals.Int64Constant(stage.Long, 2, At))).Resolve(new OptionSet(module));
            Assert.Empty(listener.Codes);
            // The long overload wins, so the call is typed long and returns 2L.
            Assert.Same(stage.Long, call.Type);
            Assert.Equal(2L, Compile<object, long>(call)(null));
        }

        [Fact]
        public void ParamsMethodTakesAnArrayOrItsElements()
        {
            // string.Concat(values) with a string[] for Concat(params string[]), then
            // string.Concat(o, o, o, o, o), whose five values make the array of Concat(params object[])
            Expression2 concat = new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(string)), At), "Concat", At);
            // A string[] argument matches Concat(params string[]) in its normal form, so the array
            // is passed as it is and "a" and "b" join to "ab".
            Expression2 call = new Bindings.BindingNode(concat, Arguments(new Argument(Import(typeof(string[]))))).Resolve(new OptionSet(module));
            Assert.Equal("ab", Compile<string[], string>(call)(new[] { "a", "b" }));
            TypeInfo objectType = module.GetStage().Object;
            // Five object arguments, each the same method argument.
            Expression2 expanded = new Bindings.BindingNode(new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(string)), At), "Concat", At), Arguments(new Argument(objectType), new Argument(objectType), new Argument(objectType), new Argument(objectType), new Argument(objectType))).Resolve(new OptionSet(module));
            Assert.Empty(listener.Codes);
            // The boxed 7 is passed as each of the five values, and they concatenate to "77777".
            Assert.Equal("77777", Compile<object, string>(expanded)(7));
        }

        [Fact]
        public void OmittedOptionalParametersTakeTheirDefaults()
        {
            // Box.Scaled(2)
            Expression2 call = new Bindings.BindingNode(new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(Box)), At), "Scaled", At), Arguments(new Int32Literals.Int32Constant(module.GetStage().Int32, 2, At))).Resolve(new OptionSet(module));
            Assert.Empty(listener.Codes);
            // Box.Scaled(2) takes factor 3 and day Friday as defaults: 2 * 3 = 6, giving "6
            // Friday".
            Assert.Equal("6 Friday", Compile<object, string>(call)(null));
        }

        [Fact]
        public void RefAndOutArgumentsPassTheirVariables()
        {
            // Interlocked.Increment(ref box.Value), then Math.DivRem(7, 2, out numbers[1])
            NodeList refs = Arguments();
            // The Value field of the Box argument, passed by reference.
            refs.Add(new ListItem(new ConditionalNode(new Argument(Import(typeof(Box))), "Value", At), ListItem.ArgumentKind.Ref));
            Expression2 increment = new Bindings.BindingNode(new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(System.Threading.Interlocked)), At), "Increment", At), refs).Resolve(new OptionSet(module));
            Box box = new Box { Value = 4 };
            // Increment raises 4 to 5 through the reference and returns 5, which box.Value then
            // shows.
            Assert.Equal(5, Compile<Box, int>(increment)(box));
            Assert.Equal(5, box.Value);
            TypeInfo intType = module.GetStage().Int32;
            NodeList outs = Arguments(new Int32Literals.Int32Constant(intType, 7, At), new Int32Literals.Int32Constant(intType, 2, At));
            // The ProxyNode indexes the int[] argument at 1, and that element is passed as the out
            // argument.
            outs.Add(new ListItem(new App.Lookup.ProxyNode(new Argument(Import(typeof(int[]))), Arguments(new Int32Literals.Int32Constant(intType, 1, At)), At), ListItem.ArgumentKind.Out));
            Expression2 divide = new Bindings.BindingNode(new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(Math)), At), "DivRem", At), outs).Resolve(new OptionSet(module));
            int[] numbers = new int[2];
            // DivRem(7, 2) returns the quotient 3 and writes the remainder 1 into numbers[1].
            Assert.Equal(3, Compile<int[], int>(divide)(numbers));
            Assert.Equal(1, numbers[1]);
            Assert.Empty(listener.Codes);
        }

        [Fact]
        public void ConditionalTakesTheBranchesCommonType()
        {
            // c ? 1 : 2L is a long
            Pipeline.Stages.PipelineStage stage = module.GetStage();
            // An InvocationNode is the conditional here: its CallTarget wraps the bool argument as
            // the condition, and the branches are the int 1 and the long 2, so the common type is
            // long.
            Expression2 conditional = new Invocations.InvocationNode(new CallTargets.CallTarget(new Argument(stage.Boolean)), new Int32Literals.Int32Constant(stage.Int32, 1, At), new Int64Literals.Int64Constant(stage.Long, 2, At), At).Resolve(new OptionSet(module));
            Assert.Same(stage.Long, conditional.Type);
            Func<bool, long> run = Compile<bool, long>(conditional);
            // true picks the first branch, 1, widened to long; false picks 2.
            Assert.Equal(1L, run(true));
            Assert.Equal(2L, run(false));
        }

        [Fact]
        public void NullCoalescingGivesTheLeftOperandOrTheRightOne()
        {
            // o ?? string.Empty for an object o
            TypeInfo objectType = module.GetStage().Object;
            Expression2 empty = new ConditionalNode(new Rewriting.PassthroughNode(Import(typeof(string)), At), "Empty", At);
            // A CallExpression is the null-coalescing node here: the object argument on the left,
            // string.Empty on the right; the result is typed object.
            Expression2 coalesce = new CallExpressions.CallExpression(new Argument(objectType), empty).Resolve(new OptionSet(module));
            Assert.Same(objectType, coalesce.Type);
            Func<object, object> run = Compile<object, object>(coalesce);
            // A non-null left operand, the boxed 3, is returned itself; null falls through to
            // string.Empty.
            Assert.Equal(3, run(3));
            Assert.Equal("", run(null));
        }
    }
}
