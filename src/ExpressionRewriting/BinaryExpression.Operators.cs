/*
 * Binds a binary operator node by sorting its operand types into groups. Operands that pass
 * IsPrimitiveType, either directly or as a nullable's first argument, go through a comparability
 * check. Custom types go to ResolveBinding. Other types try user operators, then numeric
 * comparison/bitwise or addition/subtraction rewrites, then string operations. Equality operators
 * end in ResolveMember, and everything else falls back to element lists from the options. Several
 * paths reassign leftOperand and rightOperand once a result exists, so binding changes the node
 * itself.
 */
namespace ExpressionRewriting
{
	using System.Runtime.CompilerServices;
	using Binding;
	using Data.Options;
	using Descriptors;
	using ModelTypes;
	using Dynamic.Conversion;
	using Emission;
	using Instructions;
	using Messages;
	using Pipeline.Stages;
	using ReflectionHelpers;
	using ExpressionModel;
	using VisitableNodes;
	using Bindings;

	public partial class BinaryExpression : Expression2, IVisitable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Expression2 BindBinary(OptionSet options)
		{
			// Set before any early return, so even a null result leaves the node marked active.
			State = EmitState.Active;
			TypeInfo leftType = leftOperand.Type;
			TypeInfo rightType = rightOperand.Type;
			bool primitiveOperands = false;
			Expression2 result;

			// Both sides must qualify; for example, int with int? enters this branch, while int
			// with string goes to the else branch.
			if ((FieldDescriptor.IsPrimitiveType(leftType) || (leftType.IsNullable() && FieldDescriptor.IsPrimitiveType(BindingHelpers.GetFirstArgument(leftType))))
				&& (FieldDescriptor.IsPrimitiveType(rightType) || (rightType.IsNullable() && FieldDescriptor.IsPrimitiveType(BindingHelpers.GetFirstArgument(rightType)))))
			{
				// Shift operators skip the comparability check and leave primitiveOperands false.
				if ((operatorKind & BinaryOperator.ShiftMask) == 0)
				{
					if (!PromoteOperands(options))
					{
						return null;
					}
					// True only when neither side is nullable; a nullable pair still continues,
					// and it later gets a second fallback with default elements.
					primitiveOperands = FieldDescriptor.IsPrimitiveType(leftType) && FieldDescriptor.IsPrimitiveType(rightType);
				}
			}
			else
			{
				// A custom type on either side bypasses every other rule below.
				if (leftType.IsCustomType() || rightType.IsCustomType())
				{
					return ResolveBinding(options, leftType, rightType);
				}

				// User-defined operators win over the built-in numeric rules unless
				// NoUserOperators is set.
				if ((flags & NodeFlags.NoUserOperators) == 0)
				{
					result = BindUserOperator(options, leftOperand, rightOperand);
					if (result != null)
					{
						return result;
					}
				}

				bool leftNumeric = leftType.IsNumeric();
				bool rightNumeric = rightType.IsNumeric();

				// A null rewrite here ends binding with null instead of falling through to the
				// general rules.
				if ((operatorKind & (BinaryOperator.ComparisonMask | BinaryOperator.BitwiseMask)) != 0)
				{
					if (IsNumericOperand(leftType) || IsNumericOperand(rightType))
					{
						result = RewriteBinary(options, leftNumeric, rightNumeric, leftType, rightType);
						if (result == null)
						{
							return null;
						}
						if ((operatorKind & BinaryOperator.BitwiseMask) != 0)
						{
							result = BindingFactory.Create(result, resultType);
							cachedRule = ClassifyResult(resultType);
							if (operatorKind == BinaryOperator.BitwiseAnd && leftOperand.Type.IsNumeric() && rightOperand.Type.IsNumeric())
							{
								result = WrapResult(result);
							}
						}
						// The flag passed for each operand is the nullability of the opposite
						// operand.
						leftOperand = ConvertOperands(options, leftOperand, rightType.IsNullable());
						rightOperand = ConvertOperands(options, rightOperand, leftType.IsNullable());
						return result;
					}
				}
				else if (operatorKind == BinaryOperator.Addition || operatorKind == BinaryOperator.Subtraction)
				{
					if (IsNumericOperand(leftType) || IsNumericOperand(rightType))
					{
						result = RewriteOperands(options, leftNumeric, rightNumeric, leftType, rightType);
						if (result != null)
						{
							// Unlike the comparison path, both operands are converted with false;
							// a null rewrite falls through to the rules below.
							leftOperand = ConvertOperands(options, leftOperand, false);
							rightOperand = ConvertOperands(options, rightOperand, false);
							return result;
						}
					}
					else if (leftType.IsString() || rightType.IsString())
					{
						result = ResolveOperatorCall(options, leftType, rightType);
						if (result != null)
						{
							return result;
						}
					}
				}
			}

			// Equality-class operators always end here, even when no earlier branch matched.
			if ((operatorKind & BinaryOperator.EqualityMask) != 0)
			{
				return ResolveMember(options, leftType, rightType, primitiveOperands);
			}

			// If this first fallback fails and the operands are primitive, binding gives up rather
			// than trying DefaultElements.
			result = BindFallback(options, options.GetSelection().StageElementsA, primitiveOperands);
			if (result != null)
			{
				return result;
			}
			if (primitiveOperands)
			{
				return null;
			}
			return BindFallback(options, options.GetCursor().DefaultElements, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsNumericOperand(TypeInfo type)
		{
			// A nullable wrapping a numeric type counts as numeric, so int? gives true.
			return type.IsNumeric() || (type.IsNullable() && BindingHelpers.GetFirstArgument(type).IsNumeric());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ValueNode SelectOperatorMethod(OptionSet options, ValueNode left, ValueNode right)
		{
			BinaryOperator kind = operatorKind;
			int code = (int)kind;
			bool convertible;
			// Subtraction above 2083 returns left at once; codes from 397 to 2083 outside 525–527
			// return left only for Addition and otherwise return null.
			if (code > 396)
			{
				if (code > 2083)
				{
					if (kind == BinaryOperator.Subtraction)
					{
						return left;
					}
					convertible = code >= 8327 && code <= 8330;
				}
				else if (code >= 525 && code <= 527)
				{
					convertible = true;
				}
				else
				{
					return kind == BinaryOperator.Addition ? left : null;
				}
			}
			else
			{
				// For these codes, left is returned only when neither operand's type is numeric.
				if ((code >= 32 && code <= 34) || (code >= 69 && code <= 70))
				{
					if (right.Type.IsNumeric() || left.Type.IsNumeric())
					{
						return null;
					}
					return left;
				}
				convertible = code == 395 || code == 396;
			}

			if (!convertible)
			{
				return null;
			}
			// For convertible codes, a numeric left is kept as is; a non-numeric left must be
			// constant to be converted, checked, to the right operand's type.
			if (left.Type.IsNumeric())
			{
				return left;
			}
			if (!left.IsConstant())
			{
				return null;
			}
			return left.ConvertChecked(options, right.Type);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ValidateOperands(OptionSet options)
		{
			ConvertInstruction leftConversion = leftOperand as ConvertInstruction;
			// A conversion to a simple value is dropped from consideration.
			if (leftConversion != null && IsSimpleValue(leftConversion.GetTargetType()))
			{
				leftConversion = null;
			}
			ConvertInstruction rightConversion = rightOperand as ConvertInstruction;
			if (rightConversion != null && IsSimpleValue(rightConversion.GetTargetType()))
			{
				rightConversion = null;
			}
			if (leftConversion == null && rightConversion == null)
			{
				return;
			}
			// When both sides qualify, only the left target type is named, so each node reports a
			// single error.
			TypeInfo targetType = leftConversion != null ? leftConversion.GetTargetType() : rightConversion.GetTargetType();
			options.GetSiblingCursor().ReportError(675, 3, location, StringTable.GetString(107856), targetType.GetName());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MemberEntry[] BuildOperatorRules(object source)
		{
			// The cast throws InvalidCastException when source is not a PipelineStage.
			PipelineStage stage = (PipelineStage)source;
			// The first four rules put StageNodeD–G second, with both masks; the next four put
			// them first, for addition only; the last pairs subtraction with StageNodeF.
			return new MemberEntry[9]
			{
				new OperatorRule(null, stage.StageNodeD, BinaryOperator.AdditionMask | BinaryOperator.SubtractionMask),
				new OperatorRule(null, stage.StageNodeE, BinaryOperator.AdditionMask | BinaryOperator.SubtractionMask),
				new OperatorRule(null, stage.StageNodeF, BinaryOperator.AdditionMask | BinaryOperator.SubtractionMask),
				new OperatorRule(null, stage.StageNodeG, BinaryOperator.AdditionMask | BinaryOperator.SubtractionMask),
				new OperatorRule(stage.StageNodeD, null, BinaryOperator.AdditionMask, null),
				new OperatorRule(stage.StageNodeE, null, BinaryOperator.AdditionMask, null),
				new OperatorRule(stage.StageNodeF, null, BinaryOperator.AdditionMask, null),
				new OperatorRule(stage.StageNodeG, null, BinaryOperator.AdditionMask, null),
				new OperatorRule(null, BinaryOperator.SubtractionMask, stage.StageNodeF)
			};
		}
	}
}
