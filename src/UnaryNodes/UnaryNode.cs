/*
 * The node kind for a unary operator node as the parser builds it: the operator (+, -, !, ~ or
 * the address-of &), its operand and the place it was written. Resolving picks the predefined
 * operator that the operand converts to (the first of the operator's operand types, in the order
 * that makes it the best one: int, uint, long, ulong, float, double, decimal; bool for !; the enum
 * itself for ~), else the operand type's user-defined operator (op_UnaryNegation and the rest)
 * called as a method; a constant operand folds to a constant. Emitting writes the operand and
 * the operator's opcode (a checked negation subtracts from zero with overflow checking). On a
 * nullable operand the operator is lifted: it applies to the value inside, and no value gives none.
 */
using System.Reflection.Emit;
using Compilation;
using Data.Options;
using ModelTypes;
using ILWriting;
using Dynamic.Conversion;
using Code = FieldDescriptor.FieldTypeCode;

namespace UnaryNodes
{
    public class UnaryNode : global::ExpressionModel.Expression2
    {
        public enum UnaryOperator
        {
            UnaryPlus,
            UnaryNegation,
            LogicalNot,
            OnesComplement,
            AddressOf
        }

        private readonly UnaryOperator op;
        private ExpressionModel.Expression2 operand;

        public UnaryNode(UnaryOperator op, ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.op = op;
            this.operand = operand;
            this.location = location;
        }

        public UnaryOperator GetOperator()
        {
            return op;
        }

        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        public override object AcceptVisitor(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        // The operator as written, for diagnostics.
        private string OperatorText()
        {
            switch (op)
            {
                case UnaryOperator.UnaryPlus: return "+";
                case UnaryOperator.UnaryNegation: return "-";
                case UnaryOperator.LogicalNot: return "!";
                case UnaryOperator.OnesComplement: return "~";
                default: return "&";
            }
        }

        // The name of the user-defined operator method.
        private string OperatorMethodName()
        {
            switch (op)
            {
                case UnaryOperator.UnaryPlus: return "op_UnaryPlus";
                case UnaryOperator.UnaryNegation: return "op_UnaryNegation";
                case UnaryOperator.LogicalNot: return "op_LogicalNot";
                default: return "op_OnesComplement";
            }
        }

        // The operand types of the predefined operator, best first.
        private TypeInfo[] OperandTypes(Pipeline.Stages.PipelineStage stage)
        {
            switch (op)
            {
                case UnaryOperator.UnaryPlus:
                    return new TypeInfo[] { stage.Int32, stage.UInt, stage.Long, stage.ULong, stage.Float, stage.Double, stage.Decimal };
                case UnaryOperator.UnaryNegation:
                    return new TypeInfo[] { stage.Int32, stage.Long, stage.Float, stage.Double, stage.Decimal };
                case UnaryOperator.LogicalNot:
                    return new TypeInfo[] { stage.Boolean };
                default:
                    return new TypeInfo[] { stage.Int32, stage.UInt, stage.Long, stage.ULong };
            }
        }

        protected override ExpressionModel.Expression2 ResolveNode(OptionSet options)
        {
            if (operand == null)
            {
                return null;
            }
            operand = operand.Resolve(options);
            if (operand == null)
            {
                return null;
            }
            TypeInfo operandType = operand.Type;
            if (op == UnaryOperator.AddressOf)
            {
                // Pointers are taken only in an unsafe context, which the REPL's code never is.
                ReportContextError(options.GetSiblingCursor(), location);
                return null;
            }
            if (operandType.IsNullable())
            {
                // The lifted operator: the operator on the value inside, and no value when there is none.
                ExpressionModel.Expression2 unwrapped = ExpressionWrappers.ExpressionWrapper.Create(operand);
                ExpressionModel.Expression2 value = Bindings.BindingFactory.Create(unwrapped, ReflectionHelpers.BindingHelpers.GetFirstArgument(operandType));
                ExpressionModel.Expression2 inner = new UnaryNode(op, value, location).Resolve(options);
                if (inner == null)
                {
                    return null;
                }
                return new Lifting.LiftedConversion(inner, unwrapped, WrapType(options, inner.Type)).Build(options);
            }
            if (op == UnaryOperator.OnesComplement && operandType.IsEnum())
            {
                type = operandType;
                return (ExpressionModel.Expression2)Fold(options) ?? this;
            }
            // The negation of a ulong has no operator (no signed type holds all its values).
            if (!(op == UnaryOperator.UnaryNegation && operandType.TypeCode() == Code.UInt64))
            {
                foreach (TypeInfo candidate in OperandTypes(options.GetSelection()))
                {
                    if (candidate == null || !BindingSupport.ExpressionBuilder.IsImplicitlyConvertible(operandType, candidate))
                    {
                        continue;
                    }
                    ValueNode constant = operand as ValueNode;
                    ExpressionModel.Expression2 converted = constant != null ? constant.FindConversion(candidate) : null;
                    operand = converted ?? BindingSupport.ExpressionBuilder.Convert(options, operand, candidate, location);
                    if (operand == null)
                    {
                        return null;
                    }
                    type = candidate;
                    if (op == UnaryOperator.UnaryPlus && !(operand is ValueNode))
                    {
                        return operand;
                    }
                    return (ExpressionModel.Expression2)Fold(options) ?? this;
                }
            }
            ExpressionModel.Expression2 call = BindUserOperator(options);
            if (call != null)
            {
                return call;
            }
            ReportOperatorError(options, location, OperatorText(), operandType);
            return null;
        }

        // The operand type's user-defined operator called with the operand; null when it has none.
        private ExpressionModel.Expression2 BindUserOperator(OptionSet options)
        {
            TypeInfo operandType = operand.Type;
            if ((int)operandType.TypeCode() != 0)
            {
                return null;
            }
            ExpressionModel.Expression2 group = LookupMember(options, false, operandType, OperatorMethodName(), 0, ExpressionFlags.None, location);
            if (group == null)
            {
                return null;
            }
            NodeList arguments = new NodeList(1);
            arguments.Add(new Ast.ListItem(operand));
            return new Bindings.BindingNode(group, arguments).Resolve(options);
        }

        // The constant result of the operator on a constant operand; null for any other operand.
        private ValueNode Fold(OptionSet options)
        {
            ValueNode constant = operand as ValueNode;
            if (constant == null)
            {
                return null;
            }
            object value = constant.GetValue();
            if (type.IsEnum())
            {
                TypeInfo underlying = BindingSupport.ExpressionBuilder.GetEnumUnderlyingType(options, type);
                ValueNode inner = underlying == null ? null : ValueNode.CreateNodeFromValue(underlying, Compute(System.Convert.ChangeType(value, underlying.TypeFromHandle()), underlying.TypeCode()), location);
                return inner == null ? null : new EnumLiterals.CompositeNode(inner, type);
            }
            return ValueNode.CreateNodeFromValue(type, Compute(value, type.TypeCode()), location);
        }

        private object Compute(object value, Code code)
        {
            unchecked
            {
                switch (op)
                {
                    case UnaryOperator.UnaryPlus:
                        return value;
                    case UnaryOperator.LogicalNot:
                        return !(bool)value;
                    case UnaryOperator.UnaryNegation:
                        switch (code)
                        {
                            case Code.Int32: return -(int)value;
                            case Code.Int64: return -(long)value;
                            case Code.Single: return -(float)value;
                            case Code.Double: return -(double)value;
                            default: return -(decimal)value;
                        }
                    default:
                        switch (code)
                        {
                            case Code.SByte: return (sbyte)~(sbyte)value;
                            case Code.Byte: return (byte)~(byte)value;
                            case Code.Int16: return (short)~(short)value;
                            case Code.UInt16: return (ushort)~(ushort)value;
                            case Code.Int32: return ~(int)value;
                            case Code.UInt32: return ~(uint)value;
                            case Code.Int64: return ~(long)value;
                            default: return ~(ulong)value;
                        }
                }
            }
        }

        public override void WriteIL(ILWriter writer)
        {
            Code code = type.TypeCode();
            if (op == UnaryOperator.UnaryNegation && writer.HasFlag(Flags.BitFlags.EmitFlag.Checked) && (code == Code.Int32 || code == Code.Int64))
            {
                // A checked negation is 0 - x with overflow checking.
                writer.Emit(OpCodes.Ldc_I4_0);
                if (code == Code.Int64)
                {
                    writer.Emit(OpCodes.Conv_I8);
                }
                operand.Emit(writer);
                writer.Emit(OpCodes.Sub_Ovf);
                return;
            }
            operand.Emit(writer);
            switch (op)
            {
                case UnaryOperator.UnaryNegation:
                    if (code == Code.Decimal)
                    {
                        writer.Emit(OpCodes.Call, typeof(decimal).GetMethod("Negate"));
                    }
                    else
                    {
                        writer.Emit(OpCodes.Neg);
                    }
                    break;
                case UnaryOperator.LogicalNot:
                    writer.Emit(OpCodes.Ldc_I4_0);
                    writer.Emit(OpCodes.Ceq);
                    break;
                case UnaryOperator.OnesComplement:
                    writer.Emit(OpCodes.Not);
                    break;
            }
        }

        // !x as a condition is x with the sense of the jump turned round.
        public override void EmitChildren(ILWriter writer, Label label, bool onTrue)
        {
            if (op == UnaryOperator.LogicalNot)
            {
                operand.EmitBranch(writer, label, !onTrue);
                return;
            }
            base.EmitChildren(writer, label, onTrue);
        }

        protected override void CopyTo(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            if (operand != null)
            {
                ((UnaryNode)target).operand = operand.Clone(context);
            }
        }
    }
}
