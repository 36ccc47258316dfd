/*
 * Picks the common numeric type for a binary arithmetic expression and rewrites both operands into
 * it, and builds the built-in lifted equality entries for nullable numeric types. PromoteOperands
 * looks through a nullable wrapper to the underlying type, picks a target by a fixed precedence
 * and converts each operand through ResolveMemberValue, which keeps the nullable wrapper when the
 * operand had one. FindMember converts only ValueNode operands, so a signed operand paired with an
 * unsigned type can only be converted when it is such a node. The context objects are cast to
 * several types at once, so callers must pass one object that is all of them.
 */
using BindingSupport;
using Data.Options;
using Descriptors;
using ModelTypes;
using Dynamic.Conversion;
using MemberModel;
using ModuleCompilation;
using Pipeline.Stages;
using ReflectionHelpers;
using Binding;
using ExpressionModel;
using VisitableNodes;
using LAGbpMl7ehLMrm3ihES;

namespace ExpressionRewriting
{
    public partial class BinaryExpression : Expression2, IVisitable
    {
        /// <summary>
        /// Returns one equality entry per stage numeric type, each lifted to its Nullable form and
        /// tagged with both the equality and nullable masks. Every entry takes StageNodeM as its
        /// third argument, not the type it wraps. The same context object is cast to EmitContext,
        /// CacheBackend and BindingContext, so it must be all three.
        /// </summary>
        public static MemberEntry[] BuildMemberEntries(object context)
        {
            TypeInfo nullableDefinition = ((EmitContext)context).GetTypeSystem().CoreTypes.GetNullableType();
            // Without a Nullable definition in the core types, no lifted entries can be built, so
            // an empty array is returned instead of failing.
            if (nullableDefinition == null)
            {
                return new MemberEntry[0];
            }

            PipelineStage stage = ((CacheBackend)context).GetOptions().GetStage();
            TypeInfo operandType = stage.StageNodeM;
            BindingContext binding = (BindingContext)context;

            // Each line closes the open Nullable definition over one stage type, giving eight
            // constructed types in the same order as the entries below.
            TypeInfo nullableM = nullableDefinition.MakeGenericType(binding, new TypeInfo[] { operandType });
            TypeInfo nullableD = nullableDefinition.MakeGenericType(binding, new TypeInfo[] { stage.StageNodeD });
            TypeInfo nullableE = nullableDefinition.MakeGenericType(binding, new TypeInfo[] { stage.StageNodeE });
            TypeInfo nullableF = nullableDefinition.MakeGenericType(binding, new TypeInfo[] { stage.StageNodeF });
            TypeInfo nullableG = nullableDefinition.MakeGenericType(binding, new TypeInfo[] { stage.StageNodeG });
            TypeInfo nullableH = nullableDefinition.MakeGenericType(binding, new TypeInfo[] { stage.StageNodeH });
            TypeInfo nullableI = nullableDefinition.MakeGenericType(binding, new TypeInfo[] { stage.StageNodeI });
            TypeInfo nullableL = nullableDefinition.MakeGenericType(binding, new TypeInfo[] { stage.StageNodeL });

            BinaryOperator nullableEquality = BinaryOperator.EqualityMask | BinaryOperator.NullableMask;
            return new MemberEntry[]
            {
                new MemberEntry(nullableM, nullableEquality, operandType),
                new MemberEntry(nullableD, nullableEquality, operandType),
                new MemberEntry(nullableE, nullableEquality, operandType),
                new MemberEntry(nullableF, nullableEquality, operandType),
                new MemberEntry(nullableG, nullableEquality, operandType),
                new MemberEntry(nullableH, nullableEquality, operandType),
                new MemberEntry(nullableI, nullableEquality, operandType),
                new MemberEntry(nullableL, nullableEquality, operandType)
            };
        }

        /// <summary>
        /// Returns false only when a required conversion cannot be produced; on success leftOperand
        /// and rightOperand may have been replaced by converted expressions. Precedence runs
        /// Decimal, Double, Single, UInt64, Int64, UInt32, then StageNodeD for anything else.
        /// </summary>
        private bool PromoteOperands(OptionSet options)
        {
            // A constructed type is reduced to its first type argument, so a nullable operand is
            // promoted by its underlying type.
            TypeInfo leftType = leftOperand.Type;
            if (leftType.IsConstructed())
            {
                leftType = BindingHelpers.GetFirstArgument(leftType);
            }
            // A Boolean left operand needs no numeric promotion, so both operands are left as they
            // are and the result is still success.
            if (leftType.TypeCode() == FieldDescriptor.FieldTypeCode.Boolean)
            {
                return true;
            }

            TypeInfo rightType = rightOperand.Type;
            if (rightType.IsConstructed())
            {
                rightType = BindingHelpers.GetFirstArgument(rightType);
            }

            FieldDescriptor.FieldTypeCode leftCode = leftType.TypeCode();
            FieldDescriptor.FieldTypeCode rightCode = rightType.TypeCode();
            TypeInfo targetType;
            Expression2 converted;

            if (leftCode == FieldDescriptor.FieldTypeCode.Decimal || rightCode == FieldDescriptor.FieldTypeCode.Decimal)
            {
                targetType = options.GetSelection().StageNodeL;
            }
            else if (leftCode == FieldDescriptor.FieldTypeCode.Double || rightCode == FieldDescriptor.FieldTypeCode.Double)
            {
                targetType = options.GetSelection().StageNodeI;
            }
            else if (leftCode == FieldDescriptor.FieldTypeCode.Single || rightCode == FieldDescriptor.FieldTypeCode.Single)
            {
                targetType = options.GetSelection().StageNodeH;
            }
            else if (leftCode == FieldDescriptor.FieldTypeCode.UInt64 || rightCode == FieldDescriptor.FieldTypeCode.UInt64)
            {
                // With a UInt64 side there is no wider integral type to fall back to, so a signed
                // operand must convert directly or promotion fails. For example, a UInt64 paired
                // with an Int32 that is not a ValueNode gets null from FindMember and the method
                // returns false.
                targetType = options.GetSelection().StageNodeG;
                if (IsSignedIntegral(leftCode))
                {
                    converted = FindMember(leftOperand, targetType);
                    if (converted == null)
                    {
                        return false;
                    }
                    leftOperand = converted;
                }
                else if (IsSignedIntegral(rightCode))
                {
                    converted = FindMember(rightOperand, targetType);
                    if (converted == null)
                    {
                        return false;
                    }
                    rightOperand = converted;
                }
            }
            else if (leftCode == FieldDescriptor.FieldTypeCode.Int64 || rightCode == FieldDescriptor.FieldTypeCode.Int64)
            {
                targetType = options.GetSelection().StageNodeF;
            }
            else if (leftCode == FieldDescriptor.FieldTypeCode.UInt32 || rightCode == FieldDescriptor.FieldTypeCode.UInt32)
            {
                // A signed side that cannot become UInt32 widens the target to StageNodeF instead
                // of failing. For example, UInt32 plus a non-ValueNode Int32 gives StageNodeF for
                // both, while an Int32 ValueNode that converts keeps StageNodeE.
                targetType = options.GetSelection().StageNodeE;
                if (IsSignedIntegral(leftCode))
                {
                    if (FindMember(leftOperand, targetType) == null)
                    {
                        targetType = options.GetSelection().StageNodeF;
                    }
                }
                else if (IsSignedIntegral(rightCode))
                {
                    if (FindMember(rightOperand, targetType) == null)
                    {
                        targetType = options.GetSelection().StageNodeF;
                    }
                }
            }
            else
            {
                // Every other operand combination is promoted to StageNodeD.
                targetType = options.GetSelection().StageNodeD;
            }

            // The comparison uses the unwrapped type by reference, so a nullable operand whose
            // underlying type already is the target is not converted again.
            if (!ReferenceEquals(leftType, targetType))
            {
                converted = ResolveMemberValue(options, leftOperand, targetType);
                if (converted == null)
                {
                    return false;
                }
                leftOperand = converted;
            }

            // The right operand is handled the same way, with an early success when no conversion
            // is needed.
            if (ReferenceEquals(rightType, targetType))
            {
                return true;
            }

            converted = ResolveMemberValue(options, rightOperand, targetType);
            if (converted == null)
            {
                return false;
            }
            rightOperand = converted;
            return true;
        }

        /// <summary>
        /// Only the four signed integer codes count here; floating point and Decimal do not,
        /// because those branches run before the unsigned checks.
        /// </summary>
        private static bool IsSignedIntegral(FieldDescriptor.FieldTypeCode code)
        {
            switch (code)
            {
                case FieldDescriptor.FieldTypeCode.SByte:
                case FieldDescriptor.FieldTypeCode.Int16:
                case FieldDescriptor.FieldTypeCode.Int32:
                case FieldDescriptor.FieldTypeCode.Int64:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Any operand that is not a ValueNode yields null, which callers read as "cannot convert".
        /// </summary>
        private static Expression2 FindMember(object operand, object targetType)
        {
            ValueNode node = operand as ValueNode;
            if (node == null)
            {
                return null;
            }
            return node.FindConversion((TypeInfo)targetType);
        }

        /// <summary>
        /// For a constructed operand type, the target is lifted to Nullable of targetType and
        /// resolved with the operand's span. Otherwise a ValueNode uses its own conversion and any
        /// other expression goes through ExpressionBuilder.Convert.
        /// </summary>
        private static Expression2 ResolveMemberValue(object context, object operand, object targetType)
        {
            Expression2 expression = (Expression2)operand;
            if (expression.Type.IsConstructed())
            {
                // The context must be both an OptionSet and a BindingContext, since it is cast to
                // each here.
                TypeInfo nullableTarget = ((OptionSet)context).GetCursor().GetTypeSystem().CoreTypes.GetNullableType()
                    .MakeGenericType((BindingContext)context, new TypeInfo[] { (TypeInfo)targetType });
                return ExpressionBuilder.Resolve(context, operand, nullableTarget, expression.GetSpan());
            }

            ValueNode node = operand as ValueNode;
            if (node == null)
            {
                return ExpressionBuilder.Convert(operand, targetType);
            }
            return node.FindConversion((TypeInfo)targetType);
        }
    }
}
