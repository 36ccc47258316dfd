/*
 * Types binary operators, mainly equality and other comparisons. ResolveMember binds the operands
 * through user-defined operators, then lifted ones, and falls back to plain reference comparison.
 * ResolveBinding converts each comparison operand to the other's type. ResolveType picks the
 * result type, and ClassifyResult maps a type to the conversion that narrows a value to it. The
 * methods share the instance fields leftOperand, rightOperand, location and
 * operatorKind, and they replace the operands in place, so later steps see operands that earlier
 * steps have already converted or wrapped.
 */
using System.Runtime.CompilerServices;
using Binding;
using Bindings;
using BindingSupport;
using Conversions;
using Data.Options;
using ModelTypes;
using Diagnostics;
using Emission;
using ExpressionCompiling;
using Lookup;
using Messages;
using Metadata.Descriptors;
using InexactMatching;
using Nodes;
using OpCodeRewriting;
using ReflectionHelpers;
using EnumLiterals;
using TreeModel;
using ExpressionModel;
using MemberKinds;
using VisitableNodes;
using Wrappers;

namespace ExpressionRewriting
{
    public partial class BinaryExpression : Expression2, IVisitable
    {
        #region Internals

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Expression2 ResolveType(OptionSet options, Expression2 target)
        {
            // Operands with the same type instance are handled first and always return here. The
            // lower branch applies only when the two types differ.
            TypeInfo resultType;

            if (ReferenceEquals(leftOperand.Type, rightOperand.Type))
            {
                // A right operand that is a constant CompositeNode of a non-enum type keeps the
                // left type unchanged.
                var literal = rightOperand as CompositeNode;
                if (literal != null && literal.IsConstant() && !rightOperand.Type.IsEnum())
                    resultType = leftOperand.Type;
                else if (leftOperand.Type.IsNullable())
                    resultType = BindingHelpers.CallMethodOnFirstArgument(options.GetCursor(), leftOperand.Type);
                else
                    resultType = TargetHolder.GetTargetOf(leftOperand.Type);

                return BindingFactory.Create(target, resultType);
            }

            if (IsNumericOperand(leftOperand.Type))
                resultType = leftOperand.Type;
            else
                resultType = rightOperand.Type;

            // When the target is an ExpressionEmitter, a non-nullable type is wrapped, so an int
            // result becomes Nullable<int> via the core Nullable definition.
            if (target is ExpressionEmitter && !resultType.IsNullable())
            {
                resultType = options.GetCursor().GetModule().CoreTypes.GetNullableType()
                    .MakeGenericType(options.GetCursor(), new TypeInfo[] { resultType });
            }

            return BindingFactory.Create(target, resultType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ConvertInstruction.ConversionKind ClassifyResult(object type)
        {
            // Unwrapping runs in order: nullable first, then enum. A nullable enum is reduced to
            // whatever TargetHolder.GetTargetOf gives for the enum.
            if (((TypeInfo)type).IsNullable())
                type = BindingHelpers.GetFirstArgument(type);

            if (((TypeInfo)type).IsEnum())
                type = TargetHolder.GetTargetOf(type);

            // Only four type codes map to a conversion. For example, Nullable<char> gives ToChar,
            // while Int32 or any other code falls through to None.
            switch (((TypeInfo)type).TypeCode())
            {
                case FieldDescriptor.FieldTypeCode.Char: return ConvertInstruction.ConversionKind.ToChar;
                case FieldDescriptor.FieldTypeCode.Boolean: return ConvertInstruction.ConversionKind.ToBoolean;
                case FieldDescriptor.FieldTypeCode.Byte: return ConvertInstruction.ConversionKind.ToByte;
                case FieldDescriptor.FieldTypeCode.Int16: return ConvertInstruction.ConversionKind.ToInt16;
            }
            return ConvertInstruction.ConversionKind.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Expression2 ResolveMember(OptionSet options, TypeInfo leftType, TypeInfo rightType, bool skipConversions)
        {
            // Returns null when binding fails. Returns this when the operands are accepted as they
            // stand or as a reference comparison. Otherwise returns whatever an operator binding
            // or the emitter produced.
            Expression2 result;
            bool liftedEquality = false;

            // An equality yields Boolean; the type is set before any early return, so every
            // outcome of this method that keeps the node has it.
            Type = options.GetSelection().Boolean;

            if (!skipConversions)
            {
                var leftNode = leftType as TreeNode;
                var rightNode = rightType as TreeNode;

                if (leftNode != null)
                {
                    // When the other operand is a DiagnosticWriter, this operand is wrapped as
                    // DefaultPointerType instead of its own cloned tree type. A cloned tree of
                    // type Void rejects the pair.
                    if (rightOperand is DiagnosticWriter)
                    {
                        if (leftNode.CloneTree().TypeCode() == FieldDescriptor.FieldTypeCode.Void)
                            return null;
                        leftOperand = new InexactMatch(leftOperand, options.GetSelection().DefaultPointerType);
                        return this;
                    }

                    // A tree node without a matching node cannot be typed, so binding fails.
                    // Otherwise the operand is wrapped in its cloned tree type, and that type
                    // replaces leftType for all later checks.
                    if (!leftNode.HasMatchingNode())
                        return null;

                    leftType = leftNode.CloneTree();
                    leftOperand = new InexactMatch(leftOperand, leftType);
                }
                else if (leftOperand is DiagnosticWriter && rightNode == null)
                {
                    // A DiagnosticWriter compared with a reference type is accepted unchanged, and
                    // an InternalCompilerType rejects the pair.
                    if (TypeInfo.IsReferenceType(rightType))
                        return this;
                    if (rightType.Kind == TypeKind.InternalCompilerType)
                        return null;
                }

                if (rightNode != null)
                {
                    if (leftOperand is DiagnosticWriter)
                    {
                        if (rightNode.CloneTree().TypeCode() == FieldDescriptor.FieldTypeCode.Void)
                            return null;
                        rightOperand = new InexactMatch(rightOperand, options.GetSelection().DefaultPointerType);
                        return this;
                    }

                    if (!rightNode.HasMatchingNode())
                        return null;

                    rightType = rightNode.CloneTree();
                    rightOperand = new InexactMatch(rightOperand, rightType);
                }
                else if (rightOperand is DiagnosticWriter)
                {
                    if (TypeInfo.IsReferenceType(leftType))
                        return this;
                    if (leftType.Kind == TypeKind.InternalCompilerType)
                        return null;
                }

                // A method group facing a delegate type is converted to that delegate, and both
                // sides then share one type. Two different delegate types reject the pair.
                if (leftType.IsDelegate())
                {
                    if (rightOperand.State == EmitState.MethodGroup)
                    {
                        result = ExpressionBuilder.ConvertOperand(options, rightOperand, leftType, location);
                        if (result == null)
                            return null;
                        rightOperand = result;
                        rightType = leftType;
                    }
                    else if (rightType.IsDelegate() && !ReferenceEquals(leftType, rightType))
                        return null;
                }
                else if (leftOperand.State == EmitState.MethodGroup && rightType.IsDelegate())
                {
                    // This mirrors the delegate branch above for a method group on the left, but
                    // it goes through ResolveWithCache.
                    result = ExpressionBuilder.ResolveWithCache(options, leftOperand, rightType, location);
                    if (result == null)
                        return null;
                    leftOperand = result;
                    leftType = rightType;
                }
                else
                    liftedEquality = ReferenceEquals(leftType, rightType) && !leftType.IsBuiltIn();
            }

            // If either side has type code Null, operator binding is skipped and the
            // reference-comparison checks below decide.
            if (rightType.TypeCode() != FieldDescriptor.FieldTypeCode.Null
                && leftType.TypeCode() != FieldDescriptor.FieldTypeCode.Null)
            {
                // User-defined operators are tried first. Lifted operators are tried next, except
                // when liftedEquality holds on a non-nullable type.
                result = BindOperator(options, options.GetSelection().UserDefinedOperators, liftedEquality);
                if (result != null)
                    return result;

                if (!liftedEquality || leftType.IsNullable())
                {
                    result = BindOperator(options, options.GetCursor().LiftedOperators, liftedEquality);
                    if (result != null)
                        return result;
                }

                // A nullable operand compared with a null literal is built directly by an
                // ExpressionEmitter, because no operator matched.
                if ((leftType.IsNullable() && rightOperand.IsNullLiteral())
                    || (rightType.IsNullable() && leftOperand.IsNullLiteral()))
                {
                    var emitter = new ExpressionEmitter(this);
                    emitter.Left = leftOperand;
                    emitter.Right = rightOperand;
                    return emitter.Resolve(options);
                }
            }

            if (ReferenceEquals(leftType, rightType))
            {
                // Identical struct or internal compiler types have no operator left to use, so
                // they fail. Other identical types are accepted as a reference comparison.
                if (leftType.Kind == TypeKind.InternalCompilerType || leftType.Kind == TypeKind.Struct)
                    return null;
                return this;
            }

            // The types only need to be equivalent in one direction, but both must be reference
            // types.
            if (!ExpressionBuilder.AreEquivalent(leftType, rightType) && !ExpressionBuilder.AreEquivalent(rightType, leftType))
                return null;

            if (!TypeInfo.IsReferenceType(leftType) || !TypeInfo.IsReferenceType(rightType))
                return null;

            // A reference comparison is still accepted for strings, delegates and types that
            // declare an equality operator, but a diagnostic naming the type is reported. The
            // right side is checked separately, so both sides can produce a report.
            if (leftType.TypeCode() == FieldDescriptor.FieldTypeCode.String
                || leftType.TypeCode() == FieldDescriptor.FieldTypeCode.Delegate
                || leftType.IsDelegate()
                || MemberTables.BindingContext.FindOperator(leftType, ElementDescriptor.NodeKind.EqualityOperator, false) != null)
            {
                options.GetSiblingCursor().Report(253, 2, location, StringTable.GetString(108838), leftType.GetName());
            }

            if (rightType.TypeCode() == FieldDescriptor.FieldTypeCode.String
                || rightType.TypeCode() == FieldDescriptor.FieldTypeCode.Delegate
                || rightType.IsDelegate()
                || MemberTables.BindingContext.FindOperator(rightType, ElementDescriptor.NodeKind.EqualityOperator, false) != null)
            {
                options.GetSiblingCursor().Report(252, 2, location, StringTable.GetString(109086), rightType.GetName());
            }

            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Expression2 ResolveBinding(OptionSet options, TypeInfo leftType, TypeInfo rightType)
        {
            // Operators outside ComparisonMask skip conversion and bind through the predefined
            // operator set.
            if ((operatorKind & BinaryOperator.ComparisonMask) == 0)
                return BindOperator(options, options.GetSelection().PredefinedOperators, false);

            Expression2 converted;

            if (!leftType.IsDynamic())
            {
                // The left operand is converted to the right type. The right operand is then
                // converted to the leftType parameter, which still holds the original left type. A
                // dynamic operand is left unconverted.
                converted = ExpressionBuilder.ConvertOperand(options, leftOperand, rightType, leftOperand.GetLocation());
                if (converted == null)
                    return null;
                leftOperand = converted;
            }

            if (!rightType.IsDynamic())
            {
                converted = ExpressionBuilder.ConvertOperand(options, rightOperand, leftType, rightOperand.GetLocation());
                if (converted == null)
                    return null;
                rightOperand = converted;
            }

            // A comparison yields Boolean, set only after both conversions succeed. A null return
            // leaves it unset, although a conversion that succeeded may already have replaced an
            // operand.
            Type = options.GetSelection().Boolean;
            return this;
        }
        #endregion

    }
}
