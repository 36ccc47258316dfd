/*
 * Reduction actions for an expression parser. Each one reads a fixed window of operandStack ending
 * at stackTop and stores a single new node or list in result. None of them pop entries or move
 * stackTop, so the caller has to unwind the stack after the call. Actions that pass null for an
 * operand first call ReportError(depth), which leaves a node with a missing child so parsing can
 * carry on. Some actions check accessMode, checksumState, pendingFlag or Scope to decide whether
 * to report a diagnostic, but they build the node either way.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Codegen;
using ExpressionRewriting;
using Resolvers;
using IncrementOperators;
using Syntax;
using Expression2 = ExpressionModel.Expression2;
using StringTable = Messages.StringTable;
using AccessModes;
using ArgumentNodes;
using Hashing;
using ThrowExpressions;
using BindingNodes;
using Expressions.Boxing;
using CallNodes;
using CallResolution;
using ConstantNodes;
using Symbols;
using UnaryNodes;

namespace Scripting.Runtime
{
	internal partial class StackMachine
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildExpression()
		{
			// The checks run in priority order, and isHeaderRead wins over everything else. The
			// MethodEmitter test has to come before the general non-null test, because a
			// MethodEmitter is also non-null and would otherwise get the wrong diagnostic.
			if (this.isHeaderRead)
			{
				this.Scope.Root.Invalidate();
			}
			else if (this.checksumState is MethodEmitter)
			{
				// Every diagnostic here takes its location from the slot just below the top of the
				// stack, the same slot that supplies the node's location.
				this.diagnostics.Report(4034, this.ResolveTarget(this.operandStack[this.stackTop - 1]), StringTable.Get(55670));
			}
			else if (this.checksumState != null)
			{
				this.diagnostics.Report(4035, this.ResolveTarget(this.operandStack[this.stackTop - 1]), StringTable.Get(55896));
			}
			else if (this.pendingFlag.HasValue)
			{
				// pendingFlag only reaches this branch when it already has a value. Whatever that
				// value was, it is true from here on.
				this.Scope.Root.Invalidate();
				this.pendingFlag = true;
			}
			else
			{
				this.diagnostics.Report(4033, this.ResolveTarget(this.operandStack[this.stackTop - 1]), StringTable.Get(56120));
			}
			// This runs after every branch, so a ConstantNode wrapping the top of the stack is
			// built even when a diagnostic was reported.
			this.result = new ConstantNode((Expression2)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildConversion()
		{
			// The location comes from tokenSource.Peek() rather than from the stack. The ArrayNode
			// is built whether or not the report fires.
			if ((int)this.accessMode < 7)
			{
				this.ReportUnexpected(this.tokenSource.Peek(), StringTable.Get(56324));
			}
			this.result = new ArrayNode((Expression2)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildLogicalNot()
		{
			// Recovery action: it reports at the current depth, then builds a LogicalNot with a
			// null operand that still carries a source location. The unary and literal actions
			// below follow the same pattern.
			this.ReportError(this.depth);
			this.result = new UnaryNode(UnaryNode.UnaryOperator.LogicalNot, null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildOnesComplement()
		{
			this.ReportError(this.depth);
			this.result = new UnaryNode(UnaryNode.UnaryOperator.OnesComplement, null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildIndexedAccessPartial()
		{
			this.ReportError(this.depth);
			// This uses a three-slot window: the expression at stackTop-2 and the location at
			// stackTop-3. The null second argument marks the missing part. BuildIndexedAccess is
			// the complete form.
			this.result = new CallResolver((ExpressionNode)this.operandStack[this.stackTop - 2], null, this.ResolveTarget(this.operandStack[this.stackTop - 3]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildConstant()
		{
			this.ReportError(this.depth);
			// The ConstantNode gets null as its value, unlike BuildExpression, which wraps the top
			// of the stack.
			this.result = new ConstantNode(null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildUnaryPlus()
		{
			this.ReportError(this.depth);
			this.result = new UnaryNode(UnaryNode.UnaryOperator.UnaryPlus, null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildNegation()
		{
			this.ReportError(this.depth);
			this.result = new UnaryNode(UnaryNode.UnaryOperator.UnaryNegation, null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildZeroLiteral()
		{
			this.ReportError(this.depth);
			// The value is fixed by NumericKind.Zero, so no operand is read from the stack.
			this.result = new NumericNode(NumericNode.NumericKind.Zero, null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildOneLiteral()
		{
			this.ReportError(this.depth);
			this.result = new NumericNode(NumericNode.NumericKind.One, null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildVariable()
		{
			this.ReportError(this.depth);
			// Only the location slot at stackTop-1 is read.
			this.result = new ArgumentNode(null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildAddressOf()
		{
			this.ReportError(this.depth);
			this.result = new UnaryNode(UnaryNode.UnaryOperator.AddressOf, null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildMultiply()
		{
			// The left operand is two slots below the top and the right operand is at the top. The
			// slot in between is skipped. For example, with stackTop = 5 the left operand is at 3,
			// the right at 5, and slot 4 is ignored.
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Multiply, (Expression2)this.operandStack[num], (Expression2)this.operandStack[this.stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildDivide()
		{
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Division, (Expression2)this.operandStack[num], (Expression2)this.operandStack[this.stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildModulo()
		{
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Modulus, (Expression2)this.operandStack[num], (Expression2)this.operandStack[this.stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildMultiplyPartial()
		{
			// This is the partial form of BuildMultiply: the right operand is missing, so null is
			// passed after the error is reported. The other Partial actions work the same way.
			this.ReportError(this.depth);
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Multiply, (Expression2)this.operandStack[num], (Expression2)null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildDividePartial()
		{
			this.ReportError(this.depth);
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Division, (Expression2)this.operandStack[num], (Expression2)null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildModuloPartial()
		{
			this.ReportError(this.depth);
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Modulus, (Expression2)this.operandStack[num], (Expression2)null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildAdd()
		{
			int num = -2 + this.stackTop;
			// Addition and subtraction read the stack the same way as multiplication. Which
			// operator goes into which node is decided by which action runs, not by the stack
			// contents.
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Addition, (Expression2)this.operandStack[num], (Expression2)this.operandStack[this.stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildSubtract()
		{
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Subtraction, (Expression2)this.operandStack[num], (Expression2)this.operandStack[this.stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildAddPartial()
		{
			this.ReportError(this.depth);
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Addition, (Expression2)this.operandStack[num], (Expression2)null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildSubtractPartial()
		{
			this.ReportError(this.depth);
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.Subtraction, (Expression2)this.operandStack[num], (Expression2)null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildAssignmentChain()
		{
			// Stack layout: the target is at stackTop-3, the location at stackTop-2, the argument
			// node at stackTop-1, and an optional ArgumentSpec at the top.
			CallNode call = new CallNode((Expression2)this.operandStack[this.stackTop - 3], (ExpressionNode)this.operandStack[this.stackTop - 1], this.ResolveTarget(this.operandStack[this.stackTop - 2]));
			// A null top means there is no binding, and the bare call is returned.
			if (this.operandStack[this.stackTop] != null)
			{
				// The diagnostic does not stop processing. The binding is still attached and
				// emitted.
				if ((int)this.accessMode < 7)
				{
					this.ReportUnexpected(this.ResolveTarget(this.operandStack[this.stackTop]), StringTable.Get(56360));
				}
				ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
				BindingNode binding = new BindingNode(this.Scope, spec.Value, spec.GetLocation());
				call.AddBinding(binding);
				// The binding is attached to the call first and then emitted into Scope under its
				// own name, with true as the third argument.
				this.Scope.Emit(binding.GetName(), binding, true);
			}
			this.result = call;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildConditional()
		{
			CallNode call = new CallNode((Expression2)this.operandStack[this.stackTop - 2], (Expression2)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop - 1]));
			// Unlike the other mode checks, this one needs accessMode to equal 100 exactly. Any
			// other value, higher or lower, is reported, and the call is built anyway.
			if (this.accessMode != (AccessMode)100)
			{
				this.ReportUnexpected(this.ResolveTarget(this.operandStack[this.stackTop - 1]), StringTable.Get(56360));
			}
			this.result = call;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildArrayAccess()
		{
			this.ReportError(this.depth);
			// Recovery form of an array access. The target is at stackTop-2 and the missing index
			// is passed as null.
			this.result = new BoxingRewriter((Expression2)this.operandStack[this.stackTop - 2], null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildCall2()
		{
			this.ReportError(this.depth);
			this.result = new CallNode((Expression2)this.operandStack[this.stackTop - 2], null, this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildConvertedCall()
		{
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop - 2];
			// The callee is not taken from the stack directly. A ScopedResolver is built from the
			// ArgumentSpec's value and location at stackTop-2, and the top of the stack is the
			// argument.
			this.result = new CallNode(new ScopedResolver(spec.Value, spec.GetLocation()), (Expression2)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildConvertedArrayAccess()
		{
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop - 2];
			// Same as BuildConvertedCall, but it produces a BoxingRewriter instead of a CallNode.
			this.result = new BoxingRewriter(new ScopedResolver(spec.Value, spec.GetLocation()), (Expression2)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildIndexedAccess()
		{
			// Complete form of BuildIndexedAccessPartial, with the top of the stack as the second
			// operand.
			this.result = new CallResolver((ExpressionNode)this.operandStack[this.stackTop - 2], (Expression2)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop - 3]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildArgumentList2()
		{
			// This starts a new list with a single entry. Later entries are appended by
			// BuildArgumentListFromStack.
			List<SymbolEntry> list = new List<SymbolEntry>();
			list.Add((SymbolEntry)this.operandStack[this.stackTop]);
			this.result = list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildArgumentListFromStack()
		{
			// The list already on the stack is extended in place, and the same instance becomes
			// result. The separator slot at stackTop-1 is skipped. For example, a list of two plus
			// the top entry gives a list of three.
			List<SymbolEntry> list = (List<SymbolEntry>)this.operandStack[this.stackTop - 2];
			list.Add((SymbolEntry)this.operandStack[this.stackTop]);
			this.result = list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildElementInit()
		{
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop - 2];
			// This pairs the spec's value with the expression at the top and uses the spec's own
			// location rather than a stack slot.
			this.result = new SymbolEntry(spec.Value, (Expression2)this.operandStack[this.stackTop], spec.GetLocation());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildMemberBinding()
		{
			// When there is no spec, the method returns early and result is not assigned at all.
			if (this.operandStack[this.stackTop] == null)
			{
				return;
			}
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			BindingNode binding = new BindingNode(this.Scope, spec.Value, spec.GetLocation());
			// Unlike BuildAssignmentChain, the binding is not emitted. It is passed to
			// Scope.ReportError instead.
			this.Scope.ReportError(binding);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildLeftShift()
		{
			// Same operand layout as the other binary actions: the left operand is at stackTop-2
			// and the right operand is at the top.
			int num = -2 + this.stackTop;
			this.result = new BinaryExpression(BinaryExpression.BinaryOperator.LeftShift, (Expression2)this.operandStack[num], (Expression2)this.operandStack[this.stackTop]);
		}
	}
}
