/*
 * Makes both operands of a binary node agree in type before an operator is bound. RewriteBinary
 * sets resultType and then tries a direct conversion of one operand. If that fails, it lifts both
 * operands to a nullable type, or handles types constructed over an enum, and hands the operands
 * to an ExpressionEmitter. ConvertOperands promotes a single operand, and RewriteOperands binds
 * the operator for a chosen target type and records cachedRule. The rewrites change leftOperand
 * and rightOperand in place, and a null return means no rewrite applies.
 */
using System.Runtime.CompilerServices;
using Bindings;
using BindingSupport;
using Data.Options;
using ModelTypes;
using ExpressionCompiling;
using ExpressionWrappers;
using ReflectionHelpers;
using WellKnownTypeLookups;
using ExpressionModel;
using TypeResolution;
using VisitableNodes;
using Wrappers;

namespace ExpressionRewriting
{
    public partial class BinaryExpression : Expression2, IVisitable
    {
        /// <summary>
        /// toRightType converts the left operand toward rightType, and toLeftType converts the
        /// right operand toward leftType. resultType is assigned first and stays assigned on every
        /// later path, including those that return null or an error node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Expression2 RewriteBinary(OptionSet options, bool toLeftType, bool toRightType, TypeInfo leftType, TypeInfo rightType)
        {
            Expression2 converted;
            ExpressionEmitter emitter;

            // Comparisons always yield Boolean. For other operators, a left type constructed over
            // an enum wins when no flag is set. Bitwise branches below may later replace
            // resultType with a lifted type.
            if ((operatorKind & BinaryOperator.ComparisonMask) != 0)
                resultType = options.GetSelection().Boolean;
            else if (toLeftType)
                resultType = leftType;
            else if (toRightType)
                resultType = rightType;
            else if (leftType.IsConstructed() && BindingHelpers.GetFirstArgument(leftType).IsEnum())
                resultType = leftType;
            else
                resultType = rightType;

            // This compares references, so two distinct TypeInfo objects for the same type fall
            // through to the conversion paths. With a flag set the node is returned unchanged;
            // without one it is re-emitted with its current operands.
            if ((object)leftType == (object)rightType)
            {
                if (toLeftType || toRightType)
                    return this;

                emitter = new ExpressionEmitter(this);
                emitter.Left = leftOperand;
                emitter.Right = rightOperand;
                return emitter.Resolve(options);
            }

            // Only a non-constructed operand is converted directly. On success the node itself is
            // reused with that operand replaced.
            if (toRightType && !leftType.IsConstructed())
            {
                converted = ExpressionBuilder.Convert(options, leftOperand, rightType, location);
                if (converted != null)
                {
                    leftOperand = converted;
                    return this;
                }
            }
            else if (toLeftType && !rightType.IsConstructed())
            {
                converted = ExpressionBuilder.Convert(options, rightOperand, leftType, location);
                if (converted != null)
                {
                    rightOperand = converted;
                    return this;
                }
            }

            // Every remaining path needs the nullable generic definition, so without it no rewrite
            // is possible.
            TypeInfo nullableDefinition = options.GetCursor().GetKnownTypes().Nullable.GetTarget();
            if (nullableDefinition == null)
                return null;

            bool bitwise = (operatorKind & BinaryOperator.BitwiseMask) != 0;

            // Lift both operands to the nullable form of the right operand's type
            if (toRightType && !leftType.IsConstructed())
            {
                // Reached only after the direct conversion failed. With rightType T, both sides
                // are lifted to Nullable<T>, and the right operand is converted only if the left
                // conversion succeeded.
                ConstructedType liftedType = nullableDefinition.MakeGeneric(options.GetCursor(), new TypeInfo[] { rightType });
                converted = ExpressionBuilder.Convert(options, leftOperand, liftedType, location);
                if (converted != null)
                {
                    leftOperand = converted;
                    rightOperand = ExpressionBuilder.Convert(options, rightOperand, liftedType, location);
                }

                if (bitwise)
                    resultType = liftedType;

                // This check runs before the failure check below, so it can fire even when the
                // lift failed. Bitwise operators then give an error node, and other operators give
                // a null result typed by rightType.
                if (leftOperand.HasValue())
                {
                    if (bitwise)
                        return NodeFactory.CreateError(options, this);
                    return CreateNullResult(options, rightType);
                }

                if (converted == null)
                    return null;

                emitter = new ExpressionEmitter(this);
                emitter.Left = converted;
                emitter.Right = rightOperand;
                return emitter.Resolve(options);
            }

            // Lift both operands to the nullable form of the left operand's type
            if (toLeftType && !rightType.IsConstructed())
            {
                // Same as the lift above with the roles swapped: the right operand is lifted to
                // Nullable of leftType first.
                ConstructedType liftedType = nullableDefinition.MakeGeneric(options.GetCursor(), new TypeInfo[] { leftType });
                converted = ExpressionBuilder.Convert(options, rightOperand, liftedType, location);
                if (converted != null)
                {
                    rightOperand = converted;
                    leftOperand = ExpressionBuilder.Convert(options, leftOperand, liftedType, location);
                }

                if (bitwise)
                    resultType = liftedType;

                if (rightOperand.HasValue())
                {
                    if (bitwise)
                        return NodeFactory.CreateError(options, this);
                    return CreateNullResult(options, leftType);
                }

                if (converted == null)
                    return null;

                emitter = new ExpressionEmitter(this);
                emitter.Left = leftOperand;
                emitter.Right = converted;
                return emitter.Resolve(options);
            }

            // When either operand reports HasValue, the outcome is chosen in a fixed order. A
            // relational operator gives a null result, a bitwise one gives an error, a right
            // operand with HasValue gives a null result of the left operand's type, and otherwise
            // the right operand is wrapped as the secondary target.
            if (rightType.IsConstructed() && BindingHelpers.GetFirstArgument(rightType).IsEnum())
            {
                ExpressionWrapper rightWrapper = null;
                if (leftOperand.HasValue() || rightOperand.HasValue())
                {
                    // The left operand is converted with its own conversion options, so the later
                    // checks and leftOperand.Type see the converted operand.
                    if (options.HasAll(OptionSet.OptionFlags.LiftNullOperands))
                        leftOperand = ExpressionBuilder.Convert(options, leftOperand, rightType, leftOperand.GetConversionOptions());

                    if ((operatorKind & BinaryOperator.RelationalMask) != 0)
                        return CreateNullResult(options, rightType);
                    if (bitwise)
                        return NodeFactory.CreateError(options, this);
                    if (rightOperand.HasValue())
                        return leftOperand == null ? null : CreateNullResult(options, leftOperand.Type);

                    converted = leftOperand;
                    rightWrapper = new ExpressionWrapper(rightOperand, true);
                }
                else
                {
                    // The left operand is converted to the enum argument itself, not to rightType.
                    // Bitwise operators still take the constructed rightType as their result.
                    converted = ExpressionBuilder.Convert(options, leftOperand, BindingHelpers.GetFirstArgument(rightType), location);
                    if (converted == null)
                        return null;
                    if (bitwise)
                        resultType = rightType;
                }

                if (converted == null)
                    return null;

                emitter = new ExpressionEmitter(this);
                emitter.Left = converted;
                emitter.Right = rightOperand;
                emitter.SecondaryTarget = rightWrapper;
                return emitter.Resolve(options);
            }

            // Only a left type constructed over an enum is left to handle, and anything else has
            // no rewrite.
            if (!leftType.IsConstructed() || !BindingHelpers.GetFirstArgument(leftType).IsEnum())
                return null;

            ExpressionWrapper leftWrapper = null;
            // Same as the right-enum branch, with the roles swapped; here the left operand is
            // wrapped as the primary target.
            if (rightOperand.HasValue() || leftOperand.HasValue())
            {
                if (options.HasAll(OptionSet.OptionFlags.LiftNullOperands))
                    rightOperand = ExpressionBuilder.Convert(options, rightOperand, leftType, rightOperand.GetConversionOptions());

                if ((operatorKind & BinaryOperator.RelationalMask) != 0)
                    return CreateNullResult(options, leftType);
                if (bitwise)
                    return NodeFactory.CreateError(options, this);
                if (leftOperand.HasValue())
                    return rightOperand == null ? null : CreateNullResult(options, rightOperand.Type);

                converted = rightOperand;
                leftWrapper = new ExpressionWrapper(leftOperand, true);
            }
            else
            {
                converted = ExpressionBuilder.Convert(options, rightOperand, BindingHelpers.GetFirstArgument(leftType), location);
                if (converted == null)
                    return null;
                if (bitwise)
                    resultType = leftType;
            }

            if (converted == null)
                return null;

            emitter = new ExpressionEmitter(this);
            emitter.Left = leftOperand;
            emitter.PrimaryTarget = leftWrapper;
            emitter.Right = converted;
            return emitter.Resolve(options);
        }

        /// <summary>
        /// a is the option set, b the operand, and c forces a nullable result. The target starts as
        /// the operand's type, its first type argument when the type is constructed, or what
        /// TargetHolder.GetTargetOf maps an enum to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Expression2 ConvertOperands(object a, object b, bool c)
        {
            OptionSet options = (OptionSet)a;
            Expression2 operand = (Expression2)b;
            TypeInfo targetType;

            if (operand.Type.IsConstructed())
            {
                TypeInfo argumentType = BindingHelpers.GetFirstArgument(operand.Type);
                if (argumentType.IsEnum())
                    targetType = TargetHolder.GetTargetOf(argumentType);
                else
                    targetType = argumentType;
            }
            else if (operand.Type.IsEnum())
            {
                targetType = TargetHolder.GetTargetOf(operand.Type);
            }
            else
            {
                targetType = operand.Type;
            }

            // Small integral types are promoted to int
            FieldDescriptor.FieldTypeCode typeCode = targetType.TypeCode();
            // Example: an operand typed Nullable<byte> takes byte from its argument and is
            // promoted to Int32 here. Because it was constructed, it then becomes Nullable<Int32>
            // below.
            if (typeCode == FieldDescriptor.FieldTypeCode.SByte || typeCode == FieldDescriptor.FieldTypeCode.Byte
                || typeCode == FieldDescriptor.FieldTypeCode.Int16 || typeCode == FieldDescriptor.FieldTypeCode.UInt16)
            {
                targetType = options.GetSelection().Int32;
            }

            if (operand.Type.IsConstructed() | c)
            {
                targetType = options.GetCursor().GetKnownTypes().Nullable.GetTarget().MakeGeneric(options.GetCursor(), new TypeInfo[] { targetType });
            }

            // An operand whose type is already the target, by reference, is returned unchanged.
            // Otherwise BindingFactory wraps the original object b with the target type.
            if ((object)operand.Type == (object)targetType)
                return operand;

            return BindingFactory.Create(b, targetType);
        }

        /// <summary>
        /// Picks the target type with the same precedence as RewriteBinary but without the
        /// comparison case. It looks up the operator for the plain type first and falls back to the
        /// nullable form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Expression2 RewriteOperands(OptionSet options, bool toLeftType, bool toRightType, TypeInfo leftType, TypeInfo rightType)
        {
            TypeInfo targetType;
            if (toLeftType)
                targetType = leftType;
            else if (toRightType)
                targetType = rightType;
            else if (leftType.IsConstructed() && BindingHelpers.GetFirstArgument(leftType).IsEnum())
                targetType = leftType;
            else
                targetType = rightType;

            Expression2 result;
            if (!targetType.IsConstructed())
            {
                result = BindOperator(options, options.GetCursor().LookupOperator(targetType, false), false);
                if (result != null)
                {
                    // Subtraction goes through ResolveType, and every other operator is paired
                    // with targetType. cachedRule is then recomputed from the final result type.
                    if (operatorKind != BinaryOperator.Subtraction)
                        result = CreatePair(result, targetType);
                    else
                        result = ResolveType(options, result);

                    cachedRule = ClassifyResult(result.Type);
                    return result;
                }

                // The lazy nullable symbol must be resolved before its target is used.
                LazySymbol nullableSymbol = options.GetCursor().GetKnownTypes().Nullable;
                if (!nullableSymbol.IsResolved())
                    return null;

                targetType = nullableSymbol.GetTarget().MakeGeneric(options.GetCursor(), new TypeInfo[] { targetType });
            }

            // A constructed target or the nullable fallback gets one lookup only. A failed lookup
            // returns null and leaves cachedRule unchanged.
            result = BindOperator(options, options.GetCursor().LookupOperator(targetType, true), false);
            if (result == null)
                return null;

            if (operatorKind != BinaryOperator.Subtraction)
                result = CreatePair(result, targetType);
            else
                result = ResolveType(options, result);

            cachedRule = ClassifyResult(result.Type);
            return result;
        }

        /// <summary>
        /// Forwards both objects to BindingFactory.Create to attach targetType to a bound operator
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Expression2 CreatePair(object a, object b)
        {
            return BindingFactory.Create(a, b);
        }
    }
}
