/*
 * These are parser reduce actions. Each one reads the symbols of a matched rule from operandStack,
 * indexed back from stackTop: the top slot is the last symbol, -1 the one before it, and so on.
 * Each hands its value up through the shared result field. Lists and type-group pairs are created
 * once and then mutated by later append reductions, so the same object climbs through repeated
 * reductions. The scope and binding actions change tokenSource.Line, Scope or actionQueue in
 * matched begin/end pairs, so each opening action must be balanced by its closing one.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.Traversal;
using App.Tree;
using ArgumentLexing;
using NameExpressions;
using NoOpNodes;
using Resolvers;
using Syntax;
using Text.Chaining;
using Text.Rewriting;
using TupleFactories;
using Tuples;
using Hashing;
using BindingNodes;
using BoundEntries;
using Scopes;
using NameExpression = NameExpressions.NamedReference;
using AccessModes;

namespace Scripting.Runtime
{
	internal partial class StackMachine
	{
		/// <summary>
		/// Seeds the list that AppendExpressionList grows: for a, b, c this runs once for a and the
		/// append runs twice, for b and c.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartExpressionList()
		{
			List<ExpressionNode> list = new List<ExpressionNode>(1);
			list.Add((ExpressionNode)operandStack[stackTop]);
			result = list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendExpressionList()
		{
			// Slot -2 holds the list built so far, -1 the separator and the top slot the new item.
			List<ExpressionNode> list = (List<ExpressionNode>)operandStack[-2 + stackTop];
			SpecialConstraints.PlaceholderVisitor placeholder = list[list.Count - 1] as SpecialConstraints.PlaceholderVisitor;
			// A Variadic placeholder already in last position must stay last, so anything after it
			// reports error 401 at the separator.
			if (placeholder != null && (placeholder.Handler() & MemberFlags.Variadic) != 0)
			{
				diagnostics.Error(401, ResolveTarget(operandStack[-1 + stackTop]), Messages.StringTable.GetString(57256));
			}
			placeholder = operandStack[stackTop] as SpecialConstraints.PlaceholderVisitor;
			if (placeholder != null)
			{
				// A ByReference or Output placeholder arriving as a later item reports error 449.
				// Otherwise, an Output placeholder heading the list makes any placeholder that
				// follows report error 451.
				if ((placeholder.Handler() & (MemberFlags.ByReference | MemberFlags.Output)) != 0)
				{
					diagnostics.Error(449, placeholder.GetLocation(), Messages.StringTable.GetString(57380));
				}
				else
				{
					SpecialConstraints.PlaceholderVisitor first = list[0] as SpecialConstraints.PlaceholderVisitor;
					if (first != null && (first.Handler() & MemberFlags.Output) != 0)
					{
						diagnostics.Error(451, ResolveTarget(operandStack[stackTop]), Messages.StringTable.GetString(57530));
					}
				}
			}
			// The item is appended even after an error, so parsing continues with a complete list.
			list.Add((ExpressionNode)operandStack[stackTop]);
			result = list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceBareExpression()
		{
			// A BlockRewriter standing alone reports error 706 with its own description, but it is
			// still passed through unchanged.
			if (operandStack[stackTop] is BlockRewriter)
			{
				diagnostics.ErrorFormat(706, ResolveTarget(operandStack[stackTop]), Messages.StringTable.GetString(57666), ((BlockRewriter)operandStack[stackTop]).Describe());
			}
			result = operandStack[stackTop];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceVariadicMarker()
		{
			result = new SpecialConstraints.PlaceholderVisitor(MemberFlags.Variadic, ResolveTarget(operandStack[-2 + stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceVersionedFeature()
		{
			// At Level3 and below this construct is reported as unsupported at the current token,
			// yet the operand is still returned.
			if (accessMode <= AccessMode.Level3)
			{
				ReportUnsupportedFeature(tokenSource.CurrentLocation(), Messages.StringTable.GetString(57728));
			}
			result = operandStack[stackTop];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnterHandlerScope()
		{
			// The line increment here is undone by one of the Leave actions, so enter and leave
			// reductions must stay paired.
			tokenSource.Line++;
			AttachHandler(ResolveTarget(operandStack[stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LeaveHandlerScope()
		{
			tokenSource.Line--;
			result = DetachHandler(ResolveTarget(operandStack[stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LeaveHandlerScopeAtCurrent()
		{
			// No operand supplies a position here, so the handler is detached at the current token
			// location instead.
			tokenSource.Line--;
			result = DetachHandler(tokenSource.CurrentLocation());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnterKeyedScope()
		{
			tokenSource.Line++;
			// The keyed scope is closed through DetachHandler as well, in LeaveKeyedScope.
			Scope.Key = ResolveTarget(operandStack[stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LeaveKeyedScope()
		{
			tokenSource.Line--;
			result = DetachHandler(ResolveTarget(operandStack[stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceErrorToNull()
		{
			// Unlike ReduceErrorToNoOp, this yields null rather than a placeholder node.
			ReportError(depth);
			result = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceUnexpectedToken()
		{
			diagnostics.Error(1023, ResolveTarget(operandStack[stackTop]), Messages.StringTable.GetString(57774));
			result = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceUnexpectedSymbol()
		{
			diagnostics.Error(1023, ResolveTarget(operandStack[stackTop]), Messages.StringTable.GetString(57774));
			result = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceErrorToNoOp()
		{
			ReportError(depth);
			result = new NoOpCodeNode(ResolveTarget(operandStack[stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceEmptyToNoOp()
		{
			result = new NoOpCodeNode(tokenSource.CurrentLocation());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeclareScopeEntry()
		{
			// The name and location come from the slot below the top. The same entry is both
			// queued on Scope and added as its child.
			ArgumentSpec argument = (ArgumentSpec)operandStack[-1 + stackTop];
			ScopeEntry entry = new ScopeEntry(argument.Value, Scope, argument.GetLocation());
			Scope.Enqueue(entry);
			Scope.AppendChild(entry);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceRewriteWithWalker()
		{
			// A ChildWalker on the left is swapped, in its stack slot, for a ScopedResolver built
			// from string 54282 at the same location. ReduceNameWithFragment performs the reverse
			// swap when no fragment follows.
			if (operandStack[-1 + stackTop] is ChildWalker)
			{
				operandStack[-1 + stackTop] = new ScopedResolver(Messages.StringTable.GetString(54282), ((ChildWalker)operandStack[-1 + stackTop]).GetLocation());
			}
			result = new BlockRewriter((ExpressionNode)operandStack[-1 + stackTop], (Fragment)operandStack[stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceNameWithFragment()
		{
			NameExpression name = (NameExpression)operandStack[-1 + stackTop];
			// A non-null fragment always wins. Without one, a ScopedResolver named by string 54282
			// becomes a ChildWalker, and any other name passes through.
			if (operandStack[stackTop] != null)
			{
				result = new BlockRewriter(name, (Fragment)operandStack[stackTop]);
			}
			else if (name.Name() == Messages.StringTable.GetString(54282) && name is ScopedResolver)
			{
				result = new ChildWalker(name.GetLocation());
			}
			else
			{
				result = operandStack[-1 + stackTop];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceNameRewrite()
		{
			NameExpression name = (NameExpression)operandStack[-1 + stackTop];
			result = new BlockRewriter(name, (Fragment)operandStack[stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceOptionalRewrite()
		{
			// A null top slot means the optional fragment was absent, so the expression is
			// returned unwrapped.
			if (operandStack[stackTop] != null)
			{
				result = new BlockRewriter((ExpressionNode)operandStack[-1 + stackTop], (Fragment)operandStack[stackTop]);
			}
			else
			{
				result = operandStack[-1 + stackTop];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReduceHeaderMatcher()
		{
			// Below Level7 the matcher is still built after the unsupported-feature report, so
			// later reductions keep a value.
			if (accessMode < AccessMode.Level7)
			{
				ReportUnsupportedFeature(ResolveTarget(operandStack[-2 + stackTop]), Messages.StringTable.GetString(54292));
			}
			Pair<TypeArgumentLists.TypeGroup, List<string>> pair = (Pair<TypeArgumentLists.TypeGroup, List<string>>)operandStack[-1 + stackTop];
			result = new HeaderParsing.HeaderMatcher(pair.get_First(), pair.get_Second(), ResolveTarget(operandStack[-2 + stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartTypeGroup()
		{
			// Slots -4 and -1 hold the two expressions, and -3 and the top slot their optional
			// names. A missing name adds null, so names stays index-aligned with the group: "X a,
			// Y" gives [X, Y] and [a, null].
			TypeArgumentLists.TypeGroup group = new TypeArgumentLists.TypeGroup(new ExpressionNode[0]);
			group.Add((ExpressionNode)operandStack[-4 + stackTop]);
			group.Add((ExpressionNode)operandStack[-1 + stackTop]);
			List<string> names = new List<string>(2);
			ArgumentSpec argument = (ArgumentSpec)operandStack[-3 + stackTop];
			names.Add(argument?.Value);
			argument = (ArgumentSpec)operandStack[stackTop];
			names.Add(argument?.Value);
			result = TupleFactory.Create<TypeArgumentLists.TypeGroup, List<string>>(group, names);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendTypeGroup()
		{
			// The pair sits at -3 and is mutated in place, so every append extends the object
			// created by StartTypeGroup.
			Pair<TypeArgumentLists.TypeGroup, List<string>> pair = (Pair<TypeArgumentLists.TypeGroup, List<string>>)operandStack[-3 + stackTop];
			pair.get_First().Add((ExpressionNode)operandStack[-1 + stackTop]);
			ArgumentSpec argument = (ArgumentSpec)operandStack[stackTop];
			pair.get_Second().Add(argument?.Value);
			result = pair;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChainFragments()
		{
			((Fragment)operandStack[-1 + stackTop]).SetNext((Fragment)operandStack[stackTop]);
			// Returning the left fragment keeps the head of the linked chain as the reduced value.
			result = operandStack[-1 + stackTop];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BeginBindingGroup()
		{
			// The binding is passed to Scope.ReportError and then parked, with the expression from
			// slot -1, in actionQueue until EndBindingGroup runs.
			ArgumentSpec argument = (ArgumentSpec)operandStack[stackTop];
			BindingNode binding = new BindingNode(Scope, argument.Value, argument.GetLocation());
			Scope.ReportError(binding);
			actionQueue = new BindingGroup((ExpressionNode)operandStack[-1 + stackTop], binding);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndBindingGroup()
		{
			// actionQueue is cleared after hand-off, so the finished group cannot be returned
			// again by a later end action.
			result = actionQueue;
			actionQueue = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BeginBoundEntry()
		{
			ArgumentSpec argument = (ArgumentSpec)operandStack[stackTop];
			// This differs from BeginBindingGroup only in the Bound invocation flag and in
			// producing a BoundEntry.
			BindingNode binding = new BindingNode(Scope, argument.Value, BindingNode.InvocationFlags.Bound, argument.GetLocation());
			Scope.ReportError(binding);
			actionQueue = new BoundEntry((ExpressionNode)operandStack[-1 + stackTop], binding);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndBoundEntry()
		{
			result = actionQueue;
			actionQueue = null;
		}
	}
}
