/*
 * Looks up operator text by number in StringTable and maps operators to ElementDescriptor.NodeKind
 * values. DescribeOperator reads the node's operatorKind field and IsChecked. GetPrecedence is
 * static and needs only the operator it is given. Each switch throws on an operator it does not
 * list, so a new BinaryOperator value must be added to both.
 */
using System;
using System.Runtime.CompilerServices;
using Configuration;
using Messages;
using Metadata.Descriptors;
using ExpressionModel;
using VisitableNodes;

namespace ExpressionRewriting
{
	public partial class BinaryExpression : Expression2, IVisitable
	{
		/// <summary>
		/// Returns the text for this node's operator. The text always comes from
		/// StringTable.GetString with a fixed id per case, so changing an id changes the text
		/// shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string DescribeOperator()
		{
			switch (this.operatorKind)
			{
			case BinaryOperator.Multiply:
				// Arithmetic, shift and bitwise cases ask IsChecked and return one of two ids: the
				// first when the node is checked, the second otherwise.
				if (this.IsChecked())
				{
					return StringTable.GetString(107642);
				}
				return StringTable.GetString(107622);
			case BinaryOperator.Division:
				if (this.IsChecked())
				{
					return StringTable.GetString(107276);
				}
				return StringTable.GetString(107260);
			case BinaryOperator.Modulus:
				if (this.IsChecked())
				{
					return StringTable.GetString(107594);
				}
				return StringTable.GetString(107578);
			case BinaryOperator.Addition:
				if (this.IsChecked())
				{
					return StringTable.GetString(107178);
				}
				return StringTable.GetString(107168);
			case BinaryOperator.Subtraction:
				if (this.IsChecked())
				{
					return StringTable.GetString(107754);
				}
				return StringTable.GetString(107734);
			case BinaryOperator.LeftShift:
				if (this.IsChecked())
				{
					return StringTable.GetString(107490);
				}
				return StringTable.GetString(107468);
			case BinaryOperator.RightShift:
				if (this.IsChecked())
				{
					return StringTable.GetString(107698);
				}
				return StringTable.GetString(107734);
			// Comparison and equality cases never consult IsChecked, so a checked node gets the
			// same text as an unchecked one.
			case BinaryOperator.LessThan:
				return StringTable.GetString(107524);
			case BinaryOperator.GreaterThan:
				return StringTable.GetString(107382);
			case BinaryOperator.LessThanOrEqual:
				return StringTable.GetString(107544);
			case BinaryOperator.GreaterThanOrEqual:
				return StringTable.GetString(107408);
			case BinaryOperator.Equality:
				return StringTable.GetString(107368);
			case BinaryOperator.Inequality:
				return StringTable.GetString(107448);
			case BinaryOperator.BitwiseAnd:
				if (this.IsChecked())
				{
					return StringTable.GetString(107210);
				}
				return StringTable.GetString(107200);
			case BinaryOperator.BitwiseOr:
				if (this.IsChecked())
				{
					return StringTable.GetString(107240);
				}
				return StringTable.GetString(107232);
			case BinaryOperator.ExclusiveOr:
				if (this.IsChecked())
				{
					return StringTable.GetString(107330);
				}
				return StringTable.GetString(107304);
			// LogicalAnd and LogicalOr reuse the unchecked ids of BitwiseAnd (107200) and
			// BitwiseOr (107232), so each pair renders alike unless the node is checked, where
			// only the bitwise form differs.
			case BinaryOperator.LogicalAnd:
				return StringTable.GetString(107200);
			case BinaryOperator.LogicalOr:
				return StringTable.GetString(107232);
			default:
			{
				// The thrown message joins the looked-up prefix with the enum's ToString, which
				// gives the member name or, for an undefined value, its number.
				string message = StringTable.GetString(107786);
				BinaryOperator binaryOperator = this.operatorKind;
				throw new NotImplementedException(message + binaryOperator.ToString());
			}
			}
		}

		/// <summary>
		/// Despite its name, this returns a node kind rather than a ranking, and reads no instance
		/// state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ElementDescriptor.NodeKind GetPrecedence(BinaryOperator op)
		{
			switch (op)
			{
			case BinaryOperator.Addition:
				return ElementDescriptor.NodeKind.Add;
			case BinaryOperator.Subtraction:
				return ElementDescriptor.NodeKind.Subtract;
			case BinaryOperator.Multiply:
				return ElementDescriptor.NodeKind.Multiply;
			case BinaryOperator.Division:
				return ElementDescriptor.NodeKind.Divide;
			case BinaryOperator.Modulus:
				return ElementDescriptor.NodeKind.Remainder;
			// Bitwise and logical forms fall through to one shared kind, so And and Or cannot tell
			// them apart afterwards.
			case BinaryOperator.BitwiseAnd:
			case BinaryOperator.LogicalAnd:
				return ElementDescriptor.NodeKind.And;
			case BinaryOperator.BitwiseOr:
			case BinaryOperator.LogicalOr:
				return ElementDescriptor.NodeKind.Or;
			case BinaryOperator.ExclusiveOr:
				return ElementDescriptor.NodeKind.Xor;
			case BinaryOperator.LeftShift:
				return ElementDescriptor.NodeKind.ShiftLeft;
			case BinaryOperator.RightShift:
				return ElementDescriptor.NodeKind.ShiftRight;
			case BinaryOperator.Equality:
				return ElementDescriptor.NodeKind.Equal;
			case BinaryOperator.Inequality:
				return ElementDescriptor.NodeKind.NotEqual;
			case BinaryOperator.GreaterThan:
				return ElementDescriptor.NodeKind.GreaterThan;
			case BinaryOperator.LessThan:
				return ElementDescriptor.NodeKind.LessThan;
			case BinaryOperator.GreaterThanOrEqual:
				return ElementDescriptor.NodeKind.GreaterThanOrEqual;
			case BinaryOperator.LessThanOrEqual:
				return ElementDescriptor.NodeKind.LessThanOrEqual;
			default:
				// An operator not listed above, such as an out-of-range enum value, raises
				// ConfigurationException carrying only the operator's ToString text.
				throw new ConfigurationException(op.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsConstant()
		{
			// Short-circuits: once the left operand reports non-constant, the right operand's
			// IsConstant is never called.
			return this.leftOperand.IsConstant() && this.rightOperand.IsConstant();
		}
	}
}
