// Numeric constants: conversion with and without overflow checking, and the IL a constant emits,
// run in a DynamicMethod to read the value back.
using System;
using System.Reflection.Emit;
using Context;
using Data.Options;
using ModelTypes;
using DoubleLiterals;
using Dynamic.Conversion;
using ILWriting;
using SingleLiterals;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;
using Code = FieldDescriptor.FieldTypeCode;

namespace DevConsoleLoader.Tests.ExpressionCore
{
    public class ConstantTests
    {
        /// <summary>
        /// Struct types pairing a field type code with its CLR type, used as the source and target
        /// types of the conversions below.
        /// </summary>
        static readonly TypeInfo ByteType = Type(Code.Byte, typeof(byte));
        static readonly TypeInfo IntType = Type(Code.Int32, typeof(int));
        static readonly TypeInfo LongType = Type(Code.Int64, typeof(long));
        static readonly TypeInfo FloatType = Type(Code.Single, typeof(float));
        static readonly TypeInfo DoubleType = Type(Code.Double, typeof(double));

        /// <summary>
        /// Builds a struct TypeInfo with no owner, from a type code and the matching CLR type.
        /// </summary>
        static TypeInfo Type(Code code, System.Type clr)
        {
            return new TypeInfo(null, MemberKinds.TypeKind.Struct, code, clr);
        }

        [Fact]
        public void DoubleConvertsTruncatingAndThrowsOnlyWhenChecked()
        {
            DoubleConstant big = new DoubleConstant(DoubleType, 300.5, SourceLocation.Null);
            // 300.5 is above byte's 255: the checked conversion throws, while the unchecked one
            // still yields a byte-typed constant.
            Assert.Throws<OverflowException>(() => big.ConvertTo(true, ByteType));
            Assert.Equal(Code.Byte, big.ConvertTo(false, ByteType).Type.TypeCode());
            // NaN has no int value, so the checked conversion throws.
            Assert.Throws<OverflowException>(() => new DoubleConstant(DoubleType, double.NaN, SourceLocation.Null).ConvertTo(true, IntType));
            // Conversion to int truncates toward zero, so -2.9 becomes -2 rather than -3.
            Assert.Equal(-2, new DoubleConstant(DoubleType, -2.9, SourceLocation.Null).ConvertTo(true, IntType).GetValue());
            // 1e300 is beyond float's range yet becomes positive infinity even when checked; a
            // floating target does not overflow.
            Assert.Equal(float.PositiveInfinity, new DoubleConstant(DoubleType, 1e300, SourceLocation.Null).ConvertTo(true, FloatType).GetValue());
        }

        [Fact]
        public void IntegerConvertsWithCastRules()
        {
            Int32Literals.Int32Constant value = new Int32Literals.Int32Constant(IntType, 300, SourceLocation.Null);
            Assert.Throws<OverflowException>(() => value.ConvertTo(true, ByteType));
            // Unchecked, 300 keeps its low eight bits: 300 - 256 = 44.
            Assert.Equal((byte)44, value.ConvertTo(false, ByteType).GetValue());
            UInt64Literals.UInt64Constant huge = new UInt64Literals.UInt64Constant(Type(Code.UInt64, typeof(ulong)), ulong.MaxValue, SourceLocation.Null);
            // A ulong constant is not nullable.
            Assert.False(huge.IsNullable());
            Assert.Throws<OverflowException>(() => huge.ConvertTo(true, LongType));
            // Unchecked, the all-ones bits of ulong.MaxValue read as the long -1.
            Assert.Equal(-1L, huge.ConvertTo(false, LongType).GetValue());
            // Even checked, 2^64 - 1 converts to double, rounding to 2^64 =
            // 1.8446744073709552E+19.
            Assert.Equal(1.8446744073709552E+19, huge.ConvertTo(true, DoubleType).GetValue());
        }

        [Fact]
        public void TryConvertGivesNullOnOverflowOnlyUnderRetainedOptions()
        {
            FloatConstant value = new FloatConstant(FloatType, 1000.0, SourceLocation.Null);
            // Under the Retained flag, 1000, which does not fit a byte, gives null; without it a
            // node is still returned, and widening to double keeps 1000.
            Assert.Null(value.TryConvert(new OptionSet(null, OptionSet.OptionFlags.Retained), ByteType));
            Assert.NotNull(value.TryConvert(new OptionSet(null), ByteType));
            Assert.Equal(1000.0, value.TryConvert(new OptionSet(null), DoubleType).GetValue());
        }

        [Fact]
        public void ConvertCheckedReportsOverflowAndGoesOn()
        {
            Listener listener = new Listener();
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(listener));
            // -1 does not fit a byte, so ConvertChecked reports code 221 through the module's sink
            // yet still returns a node typed as byte.
            ValueNode result = new DoubleConstant(DoubleType, -1.0, SourceLocation.Null).ConvertChecked(new OptionSet(module, OptionSet.OptionFlags.Retained), ByteType);
            Assert.Equal(new[] { 221 }, listener.Codes.ToArray());
            Assert.Same(ByteType, result.Type);
        }

        [Fact]
        public void IntLiteralWidensImplicitlyOnly()
        {
            // The stage supplies the int and long types that the literal and its widening use.
            Pipeline.Stages.PipelineStage stage = new Pipeline.Stages.PipelineStage { Int = IntType, Long = LongType };
            IntLiteralNodes.IntLiteralNode five = new IntLiteralNodes.IntLiteralNode(stage, 5, SourceLocation.Null);
            // An int literal already resolved comes back as the same node.
            Assert.Same(five, five.Resolve(new OptionSet(null)));
            // 5 widens implicitly to the long constant 5L.
            Assert.Equal(5L, five.FindConversion(LongType).GetValue());
            // An enum type whose underlying target is int.
            Wrappers.TargetHolder enumType = new Wrappers.TargetHolder { Kind = MemberKinds.TypeKind.Enum };
            enumType.SetTarget(IntType);
            // A nonzero int literal has no conversion to the enum; only 0 converts, giving a node
            // typed as the enum whose value is 0.
            Assert.Null(five.FindConversion(enumType));
            ValueNode zero = new IntLiteralNodes.IntLiteralNode(stage, 0, SourceLocation.Null).FindConversion(enumType);
            Assert.Same(enumType, zero.Type);
            Assert.Equal(0, zero.GetValue());
        }

        [Fact]
        public void ConstantsEmitTheirValue()
        {
            Assert.Equal(-7, Run(new Int32Literals.Int32Constant(IntType, -7, SourceLocation.Null)));
            Assert.Equal(5000000000L, Run(new Int64Literals.Int64Constant(LongType, 5000000000L, SourceLocation.Null)));
            Assert.Equal(2.5, Run(new DoubleConstant(DoubleType, 2.5, SourceLocation.Null)));
            // A FloatConstant given the double 0.1 emits the float 0.1f.
            Assert.Equal(0.1f, Run(new FloatConstant(FloatType, 0.1, SourceLocation.Null)));
            // An enum TypeInfo over DayOfWeek, with type code 0.
            TypeInfo dayType = new TypeInfo(null, MemberKinds.TypeKind.Enum, 0, typeof(DayOfWeek));
            // The int 3 wrapped as a DayOfWeek emits Wednesday, whose value is 3.
            Assert.Equal(DayOfWeek.Wednesday, Run(new EnumLiterals.CompositeNode(new Int32Literals.Int32Constant(IntType, 3, SourceLocation.Null), dayType)));
            // A null constant of string type emits null.
            Assert.Null(Run(new NullLiterals.LogWriterBase(Type(Code.String, typeof(string)), SourceLocation.Null)));
        }

        /// <summary>
        /// Emits the constant into a parameterless DynamicMethod returning object, then invokes it
        /// to read the value back.
        /// </summary>
        static object Run(ValueNode constant)
        {
            System.Type type = constant.Type.GetSystemType();
            DynamicMethod method = new DynamicMethod("constant", typeof(object), System.Type.EmptyTypes);
            ILGenerator il = method.GetILGenerator();
            constant.Emit(new ILWriter(null, il, null, null));
            // The method returns object, so a value type is boxed first; a reference type such as
            // string goes out as it is.
            if (type.IsValueType)
            {
                il.Emit(OpCodes.Box, type);
            }
            il.Emit(OpCodes.Ret);
            return method.Invoke(null, null);
        }
    }
}
