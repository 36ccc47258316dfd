// Binary operators resolved through their resolve step, which binds them through BindBinary:
// operands promoted (a constant operand becoming a constant of the promoted type), equality and
// logical or typed bool (constant only when both operands are), each emitted into a DynamicMethod
// and run; a reference compared with null and enum values compared; a shift of a long by an int
// count; and an operator on operand types no operator takes, reported.
using System;
using Context;
using Data.Options;
using ModelTypes;
using ExpressionRewriting;
using ExpressionModel;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;
using Op = ExpressionRewriting.BinaryExpression.BinaryOperator;

namespace DevConsoleLoader.Tests.OperatorExpressions
{
    public class BinaryOperatorTests
    {
        static OptionSet Options(Listener listener)
        {
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            new AssemblyResolution.AssemblyResolver(module, new[] { typeof(BinaryOperatorTests).Assembly.Location }).RegisterReferences(module);
            return new OptionSet(module);
        }

        static Expression2 Int(OptionSet options, int value)
        {
            return new Int32Literals.Int32Constant(options.GetSelection(), value, SourceLocation.Null);
        }

        [Fact]
        public void ConstantOperandIsPromotedToTheOtherOperandsType()
        {
            Listener listener = new Listener();
            OptionSet options = Options(listener);
            TypeInfo longType = options.GetSelection().Long;
            // x * 3 with a long x: the int constant becomes a long constant, and the product is long.
            BinaryExpression product = (BinaryExpression)new BinaryExpression(Op.Multiply, new Argument(longType), Int(options, 3)).Resolve(options);
            Assert.Same(longType, product.Type);
            Int64Literals.Int64Constant constant = Assert.IsType<Int64Literals.Int64Constant>(product.GetRightOperand());
            Assert.Equal(3L, constant.GetValue());
            Assert.Equal(15000000000L, Compile<long, long>(product)(5000000000L));
            Assert.Empty(listener.Codes);
        }

        [Fact]
        public void EqualityAndLogicalOrAreBoundAsBool()
        {
            Listener listener = new Listener();
            OptionSet options = Options(listener);
            TypeInfo intType = options.GetSelection().Int32;
            // x == 3 || x > 10
            Expression2 test = new BinaryExpression(Op.LogicalOr,
                new BinaryExpression(Op.Equality, new Argument(intType), Int(options, 3)),
                new BinaryExpression(Op.GreaterThan, new Argument(intType), Int(options, 10))).Resolve(options);
            Assert.Same(options.GetSelection().Boolean, test.Type);
            Func<int, bool> run = Compile<int, bool>(test);
            Assert.True(run(3));
            Assert.True(run(11));
            Assert.False(run(5));
            Assert.Empty(listener.Codes);
            // true || x, as the parser builds it, is not constant: one operand is a variable.
            Assert.False(new BinaryExpression(Op.LogicalOr, new Nodes.BoolLiteralNode(options.GetSelection(), true, SourceLocation.Null), new Argument(options.GetSelection().Boolean)).IsConstant());
        }

        // x != null for a class: the operands are compared as references; the values of an enum
        // compare as the enum's values.
        [Fact]
        public void ReferencesCompareWithNullAndEnumsByValue()
        {
            Listener listener = new Listener();
            OptionSet options = Options(listener);
            Loading.AssemblyLoader loader = new AssemblyResolution.AssemblyResolver((ModuleCompilation.EmitContext)options.GetCursor().GetModule(), new string[0]).GetLoader();
            TypeInfo builder = loader.ImportType(typeof(System.Text.StringBuilder)), day = loader.ImportType(typeof(DayOfWeek));
            Func<System.Text.StringBuilder, bool> notNull = Compile<System.Text.StringBuilder, bool>(new BinaryExpression(Op.Inequality, new Argument(builder), new Diagnostics.DiagnosticWriter(SourceLocation.Null)).Resolve(options));
            Func<DayOfWeek, bool> before = Compile<DayOfWeek, bool>(new BinaryExpression(Op.LessThan, new Argument(day), new Argument(day)).Resolve(options));
            Assert.Empty(listener.Codes);
            Assert.Equal(new[] { true, false }, new[] { notNull(new System.Text.StringBuilder()), notNull(null) });
            Assert.False(before(DayOfWeek.Monday));
        }

        [Fact]
        public void ShiftTakesAnIntCount()
        {
            Listener listener = new Listener();
            OptionSet options = Options(listener);
            // x << 40 for a long x, and 1.5 << 1, which no shift takes
            Expression2 shift = new BinaryExpression(Op.LeftShift, new Argument(options.GetSelection().Long), Int(options, 40)).Resolve(options);
            Assert.Equal(3L << 40, Compile<long, long>(shift)(3L));
            Assert.Null(new BinaryExpression(Op.LeftShift, new Argument(options.GetSelection().Double), Int(options, 1)).Resolve(options));
            Assert.Equal(new[] { 19 }, listener.Codes);
        }

        [Fact]
        public void OperatorOnOperandsNoOperatorTakesIsReported()
        {
            Listener listener = new Listener();
            OptionSet options = Options(listener);
            // true + 1
            Expression2 sum = new BinaryExpression(Op.Addition, new Nodes.BoolLiteralNode(options.GetSelection(), true, SourceLocation.Null), Int(options, 1)).Resolve(options);
            Assert.Null(sum);
            Assert.Equal(new[] { 19 }, listener.Codes);
        }
    }
}
