/*
 * Reduction actions of a stack-based parser: each method reads the items of the rule being reduced
 * from operandStack, counting back from stackTop (the rightmost item), and stores what it builds
 * in result. Binary operators combine the items two slots apart into an ArithmeticNode. List rules
 * start a list from one or two items, and later reductions append to that same list object, so
 * lists grow in place across reductions. Binding and parameter methods create nodes in Scope and
 * report problems through diagnostics. Some reductions pass a one-parameter or stacked
 * MethodSignature to SaveState, and a later reduction hands the EmitterHost on top of the stack to
 * RestoreState.
 */
using System.Collections.Generic;
using App.Traversal;
using App.Tree;
using Context;
using DefaultValueEmit;
using Descriptors;
using ExpressionRewriting;
using Messages;
using TupleDeconstruction;
using Rewriting;
using ExpressionBodyReturns;
using Signatures;
using Syntax;
using ExpressionModel;
using ParameterDeclarations;
using ArgumentSpec = Hashing.ArgumentSpec;
using Arithmetic;
using BindingNodes;
using Hosting;

namespace Scripting.Runtime {
	internal partial class StackMachine {
		/// <summary>
		/// The left operand sits two slots below the top and the right operand is on top; the slot
		/// between them, stackTop - 1, is never read. The four operator methods below use the same
		/// layout with a different operator.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitLeftShift() {
			this.result = new ArithmeticNode(BinaryExpression.BinaryOperator.LeftShift, (Expression2)this.operandStack[this.stackTop - 2], (Expression2)this.operandStack[this.stackTop]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitRightShift() {
			this.result = new ArithmeticNode(BinaryExpression.BinaryOperator.RightShift, (Expression2)this.operandStack[this.stackTop - 2], (Expression2)this.operandStack[this.stackTop]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitBitwiseAnd() {
			this.result = new ArithmeticNode(BinaryExpression.BinaryOperator.BitwiseAnd, (Expression2)this.operandStack[this.stackTop - 2], (Expression2)this.operandStack[this.stackTop]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitBitwiseOr2() {
			this.result = new ArithmeticNode(BinaryExpression.BinaryOperator.BitwiseOr, (Expression2)this.operandStack[this.stackTop - 2], (Expression2)this.operandStack[this.stackTop]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitExclusiveOr2() {
			this.result = new ArithmeticNode(BinaryExpression.BinaryOperator.ExclusiveOr, (Expression2)this.operandStack[this.stackTop - 2], (Expression2)this.operandStack[this.stackTop]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitCallWithArguments() {
			// When accessMode, cast to int, is below 7, an error is raised at the location
			// resolved from the item four slots down. The list is read from stackTop - 3, the
			// expression from the top and the node location from stackTop - 1.
			if ((int)this.accessMode < 7)
			{
				this.RaiseError(this.ResolveTarget(this.operandStack[this.stackTop - 4]), StringTable.Get(54292));
			}
			List<Expression2> list = (List<Expression2>)this.operandStack[this.stackTop - 3];
			this.result = new NodeRewriter(list, (Expression2)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitInvokeList() {
			// Uses the same check and stack layout as EmitCallWithArguments, but the list at
			// stackTop - 3 holds BindingGroup entries, which selects the other NodeRewriter
			// constructor.
			if ((int)this.accessMode < 7)
			{
				this.RaiseError(this.ResolveTarget(this.operandStack[this.stackTop - 4]), StringTable.Get(54292));
			}
			List<BindingGroup> list = (List<BindingGroup>)this.operandStack[this.stackTop - 3];
			this.result = new NodeRewriter(list, (Expression2)this.operandStack[this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop - 1]));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreatePairList() {
			// Starts an expression list from the items at stackTop - 2 and stackTop; for items a,
			// x, b the list is [a, b].
			this.result = new List<Expression2>
			{
				(Expression2)this.operandStack[this.stackTop - 2],
				(Expression2)this.operandStack[this.stackTop]
			};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CollectArguments2() {
			// Appends to the existing list in place and returns the same object, so any other
			// holder of that list also sees the new element.
			List<Expression2> list = (List<Expression2>)this.operandStack[this.stackTop - 2];
			list.Add((Expression2)this.operandStack[this.stackTop]);
			this.result = list;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateBindingList() {
			// The name comes from the top item and the expression from stackTop - 1. The new
			// binding goes to Scope.ReportError before it is grouped, and the capacity of 2 is
			// only an initial size.
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			BindingNode binding = new BindingNode(this.Scope, spec.Value, spec.GetLocation());
			this.Scope.ReportError(binding);
			this.result = new List<BindingGroup>(2)
			{
				new BindingGroup((ExpressionNode)this.operandStack[this.stackTop - 1], binding)
			};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendBindings() {
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			BindingNode binding = new BindingNode(this.Scope, spec.Value, spec.GetLocation());
			this.Scope.ReportError(binding);
			// Here the list sits three slots down, one slot further than in AppendTypedBinding.
			List<BindingGroup> list = (List<BindingGroup>)this.operandStack[this.stackTop - 3];
			list.Add(new BindingGroup((ExpressionNode)this.operandStack[this.stackTop - 1], binding));
			this.result = list;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendTypedBinding() {
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			BindingNode binding = new BindingNode(this.Scope, spec.Value, spec.GetLocation());
			// Only a name equal to this table string gets the Unknown type. Any other name is
			// reported as diagnostic 8184 but is still appended, keeping whatever Type the
			// BindingNode constructor gave it. Unlike the other binding methods, this one never
			// calls Scope.ReportError.
			if (spec.Value == StringTable.Get(56448))
			{
				binding.Type = TypeDescriptor.Unknown;
			}
			else
			{
				this.diagnostics.Report(8184, spec.GetLocation(), StringTable.Get(56454));
			}
			List<BindingGroup> list = (List<BindingGroup>)this.operandStack[this.stackTop - 2];
			// The grouped expression is a new PassthroughNode carrying the binding's type and the
			// name's location, so no expression is taken from the stack.
			list.Add(new BindingGroup((ExpressionNode)new PassthroughNode(binding.Type, spec.GetLocation()), binding));
			this.result = list;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CollectElements() {
			// A capacity of 4 is only an initial size; AppendArgument grows the list as needed.
			List<Argument> list = new List<Argument>(4);
			list.Add((Argument)this.operandStack[this.stackTop]);
			this.result = list;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendArgument() {
			List<Argument> list = (List<Argument>)this.operandStack[this.stackTop - 2];
			Argument argument = (Argument)this.operandStack[this.stackTop];
			// Each new argument is compared by runtime type with the first element, so list[0]
			// requires a non-empty list such as CollectElements produces. A mismatch is reported
			// as diagnostic 748 at the new argument, and the argument is still added.
			if (list[0].GetType() != argument.GetType())
			{
				this.diagnostics.Report(748, argument.GetLocation(), StringTable.Get(56614));
			}
			list.Add(argument);
			this.result = list;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateArgument() {
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			// The binding kind is at stackTop - 2, the expression at stackTop - 1 and the name on
			// top. The fourth constructor argument is always null here.
			this.result = new Argument((ExpressionNode)this.operandStack[this.stackTop - 1], spec.Value, (Argument.BindingKind)this.operandStack[this.stackTop - 2], null, spec.GetLocation());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateDefaultBinding() {
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			// Same layout as CreateArgument without a kind item; BindingKind.NONE is used instead.
			this.result = new Argument((ExpressionNode)this.operandStack[this.stackTop - 1], spec.Value, Argument.BindingKind.NONE, null, spec.GetLocation());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateConstant2() {
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			// Builds a parameter from only the top item's name and location.
			this.result = new DefaultValueParameter(spec.Value, spec.GetLocation());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateConstantFromStack() {
			object[] array = this.operandStack;
			int num = this.stackTop;
			// Differs from CreateConstant2 only in passing the top item through Unwrap before the
			// cast.
			object obj = this.Unwrap(array[num]);
			ArgumentSpec spec = (ArgumentSpec)obj;
			this.result = new DefaultValueParameter(spec.Value, spec.GetLocation());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateArrayFromList() {
			List<Argument> list = (List<Argument>)this.operandStack[this.stackTop];
			// ToArray copies the collected arguments, so later appends to the list do not change
			// this signature.
			this.result = new MethodSignature(list.ToArray());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitLabelBlock() {
			// The LayoutNode returned by DetachHandler is marked expanded and receives a
			// TryBlockEmitter that wraps the top expression.
			LayoutNode node = this.DetachHandler(SourceLocation.None);
			node.SetExpanded(true);
			node.AppendChild(new TryBlockEmitter((Expression2)this.operandStack[this.stackTop]));
			this.result = node;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReleaseLocal() {
			// Unlike ResetLocal, this also detaches a handler node and expands it. Both report
			// depth and leave result null.
			this.DetachHandler(SourceLocation.None).SetExpanded(true);
			this.ReportError(this.depth);
			this.result = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ResetLocal() {
			this.ReportError(this.depth);
			this.result = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitCallToCompiled() {
			// The name item sits one slot below the top, and a single-parameter signature is built
			// from it. Nothing is stored in result here.
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop - 1];
			Argument parameter = new DefaultValueParameter(spec.Value, spec.GetLocation());
			this.SaveState(true, new MethodSignature(new Argument[] { parameter }), false, spec.GetLocation());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertValue() {
			// The EmitterHost on top is passed to RestoreState, and its return value becomes the
			// result.
			this.result = this.RestoreState((EmitterHost)this.operandStack[this.stackTop]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitInvocation() {
			// Same as EmitCallToCompiled, except that the name item is passed through Unwrap
			// first.
			ArgumentSpec spec = (ArgumentSpec)this.Unwrap(this.operandStack[this.stackTop - 1]);
			Argument parameter = new DefaultValueParameter(spec.Value, spec.GetLocation());
			this.SaveState(true, new MethodSignature(new Argument[] { parameter }), false, spec.GetLocation());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertStackValue() {
			this.result = this.RestoreState((EmitterHost)this.operandStack[this.stackTop]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitDelegateInvocation() {
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop - 1];
			Argument parameter = new DefaultValueParameter(spec.Value, spec.GetLocation());
			// The third SaveState argument is true here, which is the only difference from
			// EmitCallToCompiled.
			this.SaveState(true, new MethodSignature(new Argument[] { parameter }), true, spec.GetLocation());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertOperand() {
			this.result = this.RestoreState((EmitterHost)this.operandStack[this.stackTop]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EmitBlockReturn() {
			// state is reset to a default ExecutionState before SaveState runs. The signature
			// comes from stackTop - 2 and the location from the item four slots down.
			this.state = default(StackMachine.ExecutionState);
			this.SaveState(true, (MethodSignature)this.operandStack[this.stackTop - 2], false, this.ResolveTarget(this.operandStack[this.stackTop - 4]));
		}
	}
}
