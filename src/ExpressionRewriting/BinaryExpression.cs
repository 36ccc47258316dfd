/*
 * Models a binary operator node that keeps the operator and both operands, renders the operator as
 * text for diagnostics, and tracks bit-vector flow states through short-circuit conditions.
 * EmitBinary builds a node and calls ValidateOperands, which passes the text from
 * GetOperatorSymbol to ReportOperatorError; that method emits diagnostic 19 naming the symbol and
 * both operand types. RewriteBinary and VisitCondition share a CanHandleContext and replace its
 * current, when-true and when-false states. For logical and/or, the right operand is visited
 * starting from the left operand's branch in which it runs.
 */
using System.Runtime.CompilerServices;
using BitSets;
using Context;
using Data.Options;
using Descriptors;
using Dynamic.Conversion;
using Messages;
using OpCodeRewriting;
using ExpressionModel;
using FlowAnalysis;
using VisitableNodes;

namespace ExpressionRewriting
{
	public partial class BinaryExpression : Expression2, IVisitable
	{
		/// <summary>
		/// Tested against BinaryOperator.LogicalMask to decide whether short-circuit flow handling
		/// applies.
		/// </summary>
		private readonly BinaryOperator operatorKind;

		private Expression2 leftOperand;

		private Expression2 rightOperand;

		/// <summary>
		/// Only the Checked bit is read in this code, by IsChecked.
		/// </summary>
		private NodeFlags flags;

		private ConvertInstruction.ConversionKind cachedRule;

		/// <summary>
		/// Passes NodeFlags.Checked to the other constructor, so operator text from nodes built
		/// this way gets the checked suffix.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BinaryExpression(BinaryOperator op, Expression2 left, Expression2 right, bool marker)
			: this(op, left, right, NodeFlags.Checked)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsChecked()
		{
			return (flags & NodeFlags.Checked) != 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BinaryOperator GetOperation()
		{
			return operatorKind;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Expression2 GetLeftOperand()
		{
			return leftOperand;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Expression2 GetRightOperand()
		{
			return rightOperand;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override SourceLocation GetResultType()
		{
			// The node's result type is always taken from the left operand.
			return leftOperand.GetResultType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetOperatorSymbol(BinaryOperator op)
		{
			string symbol;
			switch (op)
			{
			case BinaryOperator.Multiply:
				symbol = StringTable.GetString(42512);
				break;
			case BinaryOperator.Division:
				symbol = StringTable.GetString(1612);
				break;
			case BinaryOperator.Modulus:
				symbol = StringTable.GetString(42518);
				break;
			case BinaryOperator.LeftShift:
				symbol = StringTable.GetString(42542);
				break;
			case BinaryOperator.RightShift:
				symbol = StringTable.GetString(42550);
				break;
			case BinaryOperator.Equality:
				symbol = StringTable.GetString(42558);
				break;
			case BinaryOperator.Inequality:
				symbol = StringTable.GetString(42566);
				break;
			case BinaryOperator.ExclusiveOr:
				symbol = StringTable.GetString(42536);
				break;
			case BinaryOperator.BitwiseAnd:
				symbol = StringTable.GetString(42524);
				break;
			case BinaryOperator.BitwiseOr:
				symbol = StringTable.GetString(42530);
				break;
			case BinaryOperator.LogicalAnd:
				symbol = StringTable.GetString(61238);
				break;
			case BinaryOperator.LogicalOr:
				symbol = StringTable.GetString(61246);
				break;
			case BinaryOperator.Addition:
				symbol = StringTable.GetString(23840);
				break;
			case BinaryOperator.Subtraction:
				symbol = StringTable.GetString(42452);
				break;
			case BinaryOperator.LessThan:
				symbol = StringTable.GetString(520);
				break;
			case BinaryOperator.GreaterThan:
				symbol = StringTable.GetString(534);
				break;
			case BinaryOperator.LessThanOrEqual:
				symbol = StringTable.GetString(42582);
				break;
			case BinaryOperator.GreaterThanOrEqual:
				symbol = StringTable.GetString(42574);
				break;
			default:
				// Operators without a listed symbol fall back to their enum name.
				symbol = op.ToString();
				break;
			}
			// The checked suffix goes after whichever symbol was chosen, including the enum-name
			// fallback.
			if (IsChecked())
			{
				return symbol + StringTable.GetString(62430);
			}
			return symbol;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EmitBinary(object options, object left, object right, BinaryOperator op, SourceLocation location)
		{
			new BinaryExpression(op, (Expression2)left, (Expression2)right).ValidateOperands((OptionSet)options, (Expression2)left, (Expression2)right);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReportOperatorError(object options, object left, object right, object symbol, SourceLocation location)
		{
			// No diagnostic is reported when either operand has the Septenary type.
			if (((Expression2)left).Type == TypeDescriptor.Septenary || ((Expression2)right).Type == TypeDescriptor.Septenary)
			{
				return;
			}
			string leftType = ((Expression2)left).Type.Text();
			string rightType = ((Expression2)right).Type.Text();
			((OptionSet)options).GetSiblingCursor().Report(19, location, StringTable.GetString(107028), new string[] { (string)symbol, leftType, rightType });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ValidateOperands(OptionSet options, Expression2 left, Expression2 right)
		{
			ReportOperatorError(options, left, right, GetOperatorSymbol(operatorKind), Location);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RewriteBinary(CanHandleContext context)
		{
			// Non-logical operators always evaluate both operands, so the context flows through
			// the left one and then the right one.
			if ((operatorKind & BinaryOperator.LogicalMask) == 0)
			{
				leftOperand.RewriteBinary(context);
				rightOperand.RewriteBinary(context);
				return;
			}
			leftOperand.VisitCondition(context);
			BitVector whenTrue = context.GetStateWhenTrue();
			BitVector whenFalse = context.GetStateWhenFalse();
			// The right operand runs only when the left is false for LogicalOr or true for
			// LogicalAnd, so its visit starts from that branch's state.
			BitVector state = new BitVector(operatorKind == BinaryOperator.LogicalOr ? whenFalse : whenTrue);
			context.SetState(state);
			context.SetStateWhenFalse(state);
			context.SetStateWhenTrue(state);
			rightOperand.VisitCondition(context);
			if (operatorKind == BinaryOperator.LogicalOr)
			{
				// For example, with the left side's whenTrue 110, its whenFalse 010, and both
				// right states 011: (010 | 011) & 110 gives 010.
				context.SetState((whenFalse | (context.GetStateWhenFalse() & context.GetStateWhenTrue())) & whenTrue);
			}
			else
			{
				context.SetState((whenTrue | (context.GetStateWhenFalse() & context.GetStateWhenTrue())) & whenFalse);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void VisitCondition(CanHandleContext context)
		{
			if ((operatorKind & BinaryOperator.LogicalMask) == 0)
			{
				base.VisitCondition(context);
				return;
			}
			leftOperand.VisitCondition(context);
			BitVector whenTrue = context.GetStateWhenTrue();
			BitVector whenFalse = context.GetStateWhenFalse();
			BitVector state = new BitVector(operatorKind == BinaryOperator.LogicalOr ? whenFalse : whenTrue);
			context.SetState(state);
			context.SetStateWhenFalse(state);
			context.SetStateWhenTrue(state);
			rightOperand.VisitCondition(context);
			// Null when the left operand is not a ValueNode; the two operators treat that case
			// differently below.
			ValueNode leftValue = leftOperand as ValueNode;
			if (operatorKind == BinaryOperator.LogicalOr)
			{
				// An or is false only when both sides are false, so the false states of the two
				// sides are OR-ed together.
				context.SetStateWhenFalse(whenFalse | context.GetStateWhenFalse());
				if (leftValue != null && leftValue.IsExactType())
				{
					// When the left operand is an exact-type ValueNode, the true state is set to
					// the false state just computed.
					context.SetStateWhenTrue(context.GetStateWhenFalse());
				}
				else
				{
					// Otherwise a bit holds when true only if it holds in the left's true state
					// and in either the left's false state or the right's true state.
					context.SetStateWhenTrue(new BitVector(whenTrue & (whenFalse | context.GetStateWhenTrue())));
				}
			}
			else
			{
				// An and is true only when both sides are true, so the true states of the two
				// sides are OR-ed together.
				context.SetStateWhenTrue(whenTrue | context.GetStateWhenTrue());
				if (leftValue == null || leftValue.IsExactType())
				{
					// Applies when there is no ValueNode on the left or it is of exact type; the
					// false state is bounded by the left's false state.
					context.SetStateWhenFalse(new BitVector((whenTrue | context.GetStateWhenFalse()) & whenFalse));
				}
				else
				{
					// For any other left ValueNode, the false state is set to the true state just
					// computed.
					context.SetStateWhenFalse(context.GetStateWhenTrue());
				}
			}
		}
	}
}
