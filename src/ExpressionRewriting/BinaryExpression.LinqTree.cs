/*
 * Reconciles a binary node's two operand types and turns the node into a System.Linq.Expressions
 * tree. ResolveOperatorCall may convert one operand to the other's type and overwrite the
 * leftOperand or rightOperand field. It then looks up an addition or subtraction operator method
 * through the option set's cursor. BuildBinary builds both children passed to it with the same
 * flags and combines them according to operatorKind.
 */
using App.Dynamic.Expressions;
using Ast;
using BindingSupport;
using Compilation;
using Constants;
using Data.Options;
using Descriptors;
using ModelTypes;
using Flags;
using ExactMatching;
using ModelMethods;
using StructuralComparers;
using System;
using System.Runtime.CompilerServices;
using ExpressionModel;
using VisitableNodes;
using LinqExpression = System.Linq.Expressions.Expression;

namespace ExpressionRewriting
{
    public partial class BinaryExpression : Expression2, IVisitable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinqExpression BuildBinary(BitFlags flags, Expression2 left, Expression2 right)
        {
            // Both children are built before the operator is checked, so a child that fails to
            // build throws even when the operator kind is unsupported.
            LinqExpression leftExpression = left.BuildCall(flags);
            LinqExpression rightExpression = right.BuildCall(flags);
            // Only addition, subtraction and multiplication use this flag. With it set,
            // int.MaxValue + 1 throws OverflowException when the tree runs instead of wrapping to
            // int.MinValue.
            bool isChecked = flags.HasFlag(BitFlags.EmitFlag.Checked);
            switch (operatorKind)
            {
                case BinaryOperator.Addition:
                    return isChecked
                        ? LinqExpression.AddChecked(leftExpression, rightExpression)
                        : LinqExpression.Add(leftExpression, rightExpression);
                case BinaryOperator.Subtraction:
                    return isChecked
                        ? LinqExpression.SubtractChecked(leftExpression, rightExpression)
                        : LinqExpression.Subtract(leftExpression, rightExpression);
                case BinaryOperator.Multiply:
                    return isChecked
                        ? LinqExpression.MultiplyChecked(leftExpression, rightExpression)
                        : LinqExpression.Multiply(leftExpression, rightExpression);
                // Division and modulus have no checked form here. Integer division by zero still
                // throws DivideByZeroException when the tree runs.
                case BinaryOperator.Division:
                    return LinqExpression.Divide(leftExpression, rightExpression);
                case BinaryOperator.Modulus:
                    return LinqExpression.Modulo(leftExpression, rightExpression);
                case BinaryOperator.GreaterThan:
                    return LinqExpression.GreaterThan(leftExpression, rightExpression);
                case BinaryOperator.GreaterThanOrEqual:
                    return LinqExpression.GreaterThanOrEqual(leftExpression, rightExpression);
                case BinaryOperator.LessThan:
                    return LinqExpression.LessThan(leftExpression, rightExpression);
                case BinaryOperator.LessThanOrEqual:
                    return LinqExpression.LessThanOrEqual(leftExpression, rightExpression);
                case BinaryOperator.Equality:
                    return LinqExpression.Equal(leftExpression, rightExpression);
                case BinaryOperator.Inequality:
                    return LinqExpression.NotEqual(leftExpression, rightExpression);
                case BinaryOperator.BitwiseAnd:
                    return LinqExpression.And(leftExpression, rightExpression);
                case BinaryOperator.BitwiseOr:
                    return LinqExpression.Or(leftExpression, rightExpression);
                case BinaryOperator.ExclusiveOr:
                    return LinqExpression.ExclusiveOr(leftExpression, rightExpression);
                // AndAlso and OrElse short-circuit, so the right child is skipped when the left
                // already decides the result. The bitwise And and Or above always evaluate both.
                case BinaryOperator.LogicalAnd:
                    return LinqExpression.AndAlso(leftExpression, rightExpression);
                case BinaryOperator.LogicalOr:
                    return LinqExpression.OrElse(leftExpression, rightExpression);
                case BinaryOperator.LeftShift:
                    return LinqExpression.LeftShift(leftExpression, rightExpression);
                case BinaryOperator.RightShift:
                    return LinqExpression.RightShift(leftExpression, rightExpression);
                // Any operator kind not listed above ends here, with its name as the exception
                // message.
                default:
                    throw new NotImplementedException(operatorKind.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Expression2 ResolveOperatorCall(OptionSet options, TypeInfo leftType, TypeInfo rightType)
        {
            // The reference test is a fast path. Types that are different instances but equal
            // member by member also need no conversion.
            if ((object)leftType != (object)rightType && !ArrayEquality.MemberComparer.MembersEqual(rightType, leftType))
            {
                Expression2 converted;
                // The right operand is tried first. When both sides qualify, for example two
                // constants of different types, the right one is converted to the left's type.
                if (rightOperand.State == EmitState.Constant
                    || (object)rightType == (object)TypeDescriptor.Primary
                    || (object)rightType == (object)TypeDescriptor.Quaternary)
                {
                    // A null result means no conversion was found, and the whole resolution
                    // returns null. Otherwise the field is overwritten, so later steps see the
                    // converted operand and its new type.
                    converted = ExpressionBuilder.ResolveWithCache(options, rightOperand, leftType, location);
                    if (converted == null)
                    {
                        return null;
                    }
                    rightOperand = converted;
                    rightType = rightOperand.Type;
                }
                else if (leftOperand.State == EmitState.Constant
                    || (object)leftType == (object)TypeDescriptor.Primary
                    || (object)leftType == (object)TypeDescriptor.Quaternary)
                {
                    converted = ExpressionBuilder.ResolveWithCache(options, leftOperand, rightType, location);
                    if (converted == null)
                    {
                        return null;
                    }
                    leftOperand = converted;
                    leftType = leftOperand.Type;
                }
                else
                {
                    // If the types differ and neither side is a constant or one of the two listed
                    // descriptors, nothing is converted and the caller gets null.
                    return null;
                }
            }

            AttributeBuilderSource method = null;
            NodeList arguments = new NodeList(2);
            arguments.Add(new ListItem(leftOperand));
            arguments.Add(new ListItem(rightOperand));
            // Only addition and subtraction look up an operator method. Every other kind goes
            // straight to the fallback at the end.
            if (operatorKind == BinaryOperator.Addition)
            {
                method = options.GetCursor().GetOperators().Addition.Find(location);
            }
            else if (operatorKind == BinaryOperator.Subtraction)
            {
                method = options.GetCursor().GetOperators().Subtraction.Find(location);
            }

            if (method != null)
            {
                // Binding is deferred: BindWithContext is handed over to bind the found method to
                // the two-item argument list later. The result is tagged with the left type.
                return new ExactMatch(new DeferredExpression(method, arguments, new Func<OptionSet, Expression2, Expression2>(BindWithContext), location), leftType);
            }
            // With no method found, the result wraps the option set's current selection rather
            // than the two operands.
            return new OperandBase(options.GetSelection().Current);
        }
    }
}
