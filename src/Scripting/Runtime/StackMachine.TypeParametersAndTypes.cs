/*
 * Implements the reduction actions of a stack-based parser. Each method reads the values its rule
 * matched from operandStack, counting back from stackTop: the rightmost symbol is at stackTop, the
 * one before it at stackTop - 1, and so on. It then stores what it builds in result. These methods
 * only read slots and assign result; stackTop is never changed here. List rules come in pairs: one
 * starts a collection from a single item, and the other appends to the collection lying lower on
 * the stack, so items fold left to right into one object. Error rules report a diagnostic and
 * still assign a node to result.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TupleLiteralElements;
using TypeArgumentLists;
using TypeParameterDeclarations;
using MemberNames;
using HeaderParsing;
using ItemRegistry;
using Messages;
using NameExpressions;
using Nodes.Sequence;
using PrefixCompletion;
using Resolvers;
using Rewriting;
using Syntax;
using Text.Chaining;
using Text.Rewriting;
using ExpressionModel;
using TupleFactories;
using Tuples;
using TypeEmit;
using Hashing;
using BinaryNodes;
using App.Traversal;
using ConditionalNodes;

namespace Scripting.Runtime
{
	internal partial class StackMachine
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildCallExpression2()
		{
			// Clears tokenSource.HasValue before building; all three CacheOptions builders that
			// follow begin with this step.
			this.tokenSource.HasValue = false;
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[-1 + this.stackTop];
			// From the top down, the stack holds a TypeParameterSet, an ArgumentSpec, and an
			// expression at stackTop - 2. The spec supplies both the name value and, through
			// G1OReIexya, the last constructor argument.
			this.result = new CacheOptions(spec.Value, (TypeParameterSet)this.operandStack[this.stackTop], (ExpressionNode)(ExpressionNode)this.operandStack[-2 + this.stackTop], spec.G1OReIexya());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetLiteralResult()
		{
			this.tokenSource.HasValue = false;
			// Uses a fixed table entry as the name and passes only the resolved top value, unlike
			// BuildCallExpression2.
			this.result = new CacheOptions(StringTable.XXj41KveaYT(25798), this.ResolveTarget(this.operandStack[this.stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetNullArgumentResult()
		{
			this.tokenSource.HasValue = false;
			// Uses the same fixed name as SetLiteralResult, but passes an explicit null
			// TypeParameterSet and takes the expression from one slot below the top.
			this.result = new CacheOptions(StringTable.XXj41KveaYT(25798), (TypeParameterSet)null, (ExpressionNode)(ExpressionNode)this.operandStack[-1 + this.stackTop], this.ResolveTarget(this.operandStack[this.stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateWrapperResult()
		{
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[-2 + this.stackTop];
			// The top slot is not read; the spec sits two slots below it and the TypeGroup one
			// slot below it.
			this.result = new ScopedResolver(spec.Value, (TypeGroup)this.operandStack[-1 + this.stackTop], spec.G1OReIexya());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreatePairResult()
		{
			ArgumentSpec first = (ArgumentSpec)this.operandStack[-3 + this.stackTop];
			ArgumentSpec second = (ArgumentSpec)this.operandStack[-2 + this.stackTop];
			// Two specs at stackTop - 3 and stackTop - 2 give the two values, while the G1OReIexya
			// argument comes only from the first.
			this.result = new BinaryNode(first.Value, second.Value, (TypeGroup)this.operandStack[-1 + this.stackTop], first.G1OReIexya());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateConditionalResult()
		{
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[-2 + this.stackTop];
			// The condition expression is the deepest operand read, at stackTop - 3, below the
			// spec and the group.
			this.result = new ConditionalNode((Expression2)(ExpressionNode)this.operandStack[-3 + this.stackTop], spec.Value, (TypeGroup)this.operandStack[-1 + this.stackTop], spec.G1OReIexya());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ValidateOperands()
		{
			// When accessMode as an int is below 2, the operand at stackTop - 2 is passed to
			// ReportFeatureNotAvailable. Either way, the value at stackTop - 1 passes through unchanged as the
			// result.
			if ((int)this.accessMode < 2)
			{
				this.ReportFeatureNotAvailable(this.ResolveTarget(this.operandStack[-2 + this.stackTop]), StringTable.XXj41KveaYT(53990));
			}
			this.result = this.operandStack[-1 + this.stackTop];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectArguments3()
		{
			// Starts a parameter set from the single CallNode on top; CollectItems2 extends this
			// same set.
			TypeParameterSet parameters = new TypeParameterSet();
			parameters.Add((CallNode)this.operandStack[this.stackTop]);
			this.result = parameters;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectItems2()
		{
			// Skips the separator at stackTop - 1 and appends to the existing set in place, so for
			// a, b, c the one set grows from {a} to {a, b} to {a, b, c}.
			TypeParameterSet parameters = (TypeParameterSet)this.operandStack[-2 + this.stackTop];
			parameters.Add((CallNode)this.operandStack[this.stackTop]);
			this.result = parameters;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateWrappedValue()
		{
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			// The spec on top becomes the CallNode's CacheOptions, the collection comes from
			// stackTop - 2, and the resolver from stackTop - 1.
			this.result = new CallNode(new CacheOptions(spec.Value, spec.G1OReIexya()), (ItemCollection)this.operandStack[-2 + this.stackTop], (TypeParameterVariance.Resolver)this.operandStack[-1 + this.stackTop]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseSequence()
		{
			// Picks the diagnostic by the message name for the current depth: a match reports code
			// 81 at the top value, and any other name goes to ReportError.
			if (GetDefaultMessageName(this.depth) == StringTable.XXj41KveaYT(30920))
			{
				this.diagnostics.t754Bqt9pBo(81, this.ResolveTarget(this.operandStack[this.stackTop]), StringTable.XXj41KveaYT(54098));
			}
			else
			{
				this.ReportError(this.depth);
			}
			// On both branches, result is a CallNode with the shared MissingName options and no
			// collection or resolver.
			this.result = new CallNode(CacheOptions.MissingName, (ItemCollection)null, (TypeParameterVariance.Resolver)null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportUnknownName()
		{
			// After reporting code 1536, the result is a PassthroughNode built from the resolver's
			// HkO4KD7DopU and the same resolved top value.
			this.diagnostics.t754Bqt9pBo(1536, this.ResolveTarget(this.operandStack[this.stackTop]), StringTable.XXj41KveaYT(54220));
			this.result = new PassthroughNode(this.Resolver.G7lnXCPPq9().HkO4KD7DopU, this.ResolveTarget(this.operandStack[this.stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResolveMemberAccess()
		{
			// There are three outcomes here. A non-null Fragment on top wraps the value below it
			// in a BlockRewriter. A null top with a ScopedResolver whose Name matches the table
			// entry becomes a ChildWalker. Anything else passes the value below through.
			if (this.operandStack[this.stackTop] != null)
			{
				this.result = new BlockRewriter((ExpressionNode)this.operandStack[-1 + this.stackTop], (Fragment)this.operandStack[this.stackTop]);
				return;
			}
			// The as cast yields null for any other type, so those values skip the name test.
			ScopedResolver scoped = this.operandStack[-1 + this.stackTop] as ScopedResolver;
			if (scoped != null && scoped.Name() == StringTable.XXj41KveaYT(54282))
			{
				this.result = new ChildWalker(scoped.m7vyGV3LWM());
				return;
			}
			this.result = this.operandStack[-1 + this.stackTop];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildKeyedList()
		{
			// Uses the same accessMode guard as CreateGroupResult, with threshold 7 and the same
			// message entry.
			if ((int)this.accessMode < 7)
			{
				this.ReportFeatureNotAvailable(this.ResolveTarget(this.operandStack[-3 + this.stackTop]), StringTable.XXj41KveaYT(54292));
			}
			Pair<TypeGroup, List<string>> pair = (Pair<TypeGroup, List<string>>)this.operandStack[-2 + this.stackTop];
			// A group with fewer than two expressions, such as a single key, gets diagnostic 8124,
			// but the HeaderMatcher is still built.
			if (pair.get_First().qjc4Y3jOOPP() < 2)
			{
				this.diagnostics.t754Bqt9pBo(8124, this.ResolveTarget(this.operandStack[-3 + this.stackTop]), StringTable.XXj41KveaYT(54308));
			}
			this.result = new HeaderMatcher(pair.get_First(), pair.get_Second(), this.ResolveTarget(this.operandStack[-3 + this.stackTop]));
			// An optional Fragment on top wraps the matcher, just as in WrapIfPresent.
			if (this.operandStack[this.stackTop] != null)
			{
				this.result = new BlockRewriter((ExpressionNode)this.result, (Fragment)this.operandStack[this.stackTop]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateKeyedPair()
		{
			// The pair keeps expressions and names in parallel, so index i of each list describes
			// the same entry.
			TypeGroup group = new TypeGroup(new ExpressionNode[0]);
			group.Add((ExpressionNode)this.operandStack[-1 + this.stackTop]);
			List<string> list = new List<string>(2);
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			// A missing spec stores null, which keeps both lists the same length.
			list.Add((spec != null) ? spec.Value : null);
			this.result = TupleFactory.Create<TypeGroup, List<string>>(group, list);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendListItems()
		{
			// The pair sits three slots down, the expression one slot down, and the optional spec
			// on top; both lists are changed in place.
			Pair<TypeGroup, List<string>> pair = (Pair<TypeGroup, List<string>>)this.operandStack[-3 + this.stackTop];
			pair.get_First().Add((ExpressionNode)this.operandStack[-1 + this.stackTop]);
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[this.stackTop];
			pair.get_Second().Add((spec != null) ? spec.Value : null);
			this.result = pair;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyDirective()
		{
			// Passes the top value and the diagnostics to Expression2.oNEyYgbOwQ, then builds the
			// same PassthroughNode as ReportUnknownName.
			Expression2.oNEyYgbOwQ(this.ResolveTarget(this.operandStack[this.stackTop]), this.diagnostics);
			this.result = new PassthroughNode(this.Resolver.G7lnXCPPq9().HkO4KD7DopU, this.ResolveTarget(this.operandStack[this.stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WrapIfPresent()
		{
			// When the top slot is null, this method does not assign result.
			if (this.operandStack[this.stackTop] != null)
			{
				this.result = new BlockRewriter((ExpressionNode)this.operandStack[-1 + this.stackTop], (Fragment)this.operandStack[this.stackTop]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectValues()
		{
			// Starts a list from the top expression; CollectValueList appends later items to it.
			List<ExpressionNode> list = new List<ExpressionNode>(2);
			list.Add((ExpressionNode)this.operandStack[this.stackTop]);
			this.result = list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectValueList()
		{
			// The separator at stackTop - 1 is skipped, and the list found two slots down is
			// extended in place.
			List<ExpressionNode> list = (List<ExpressionNode>)this.operandStack[-2 + this.stackTop];
			list.Add((ExpressionNode)this.operandStack[this.stackTop]);
			this.result = list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportUnexpectedType()
		{
			// Only a BlockRewriter on top triggers code 1521, with its Describe() text passed as
			// an extra argument; the value is returned either way.
			if (this.operandStack[this.stackTop] is BlockRewriter)
			{
				this.diagnostics.QtI4BKvky1N(1521, this.ResolveTarget(this.operandStack[this.stackTop]), StringTable.XXj41KveaYT(54392), ((BlockRewriter)this.operandStack[this.stackTop]).Describe());
			}
			this.result = this.operandStack[this.stackTop];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateNamedResult()
		{
			ArgumentSpec spec = (ArgumentSpec)this.operandStack[-1 + this.stackTop];
			// The top slot is not read, and GetMetadataName receives null as its second argument.
			this.result = new PrefixCompletionSource(CacheOptions.GetMetadataName(spec.Value, null), spec.G1OReIexya());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateGroupResult()
		{
			if ((int)this.accessMode < 7)
			{
				this.ReportFeatureNotAvailable(this.ResolveTarget(this.operandStack[-2 + this.stackTop]), StringTable.XXj41KveaYT(54292));
			}
			// The binding list at stackTop - 1 is the one built by CreateListResult and AddToList.
			this.result = new SequenceNode((List<Binding4>)this.operandStack[-1 + this.stackTop], this.ResolveTarget(this.operandStack[-2 + this.stackTop]));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateListResult()
		{
			// Takes bindings from stackTop - 2 and the top, skipping the separator between them.
			this.result = new List<Binding4>
			{
				(Binding4)this.operandStack[-2 + this.stackTop],
				(Binding4)this.operandStack[this.stackTop]
			};
		}

		/// <summary>
		/// Appends the top binding in place to the list two slots down and does not assign result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddToList()
		{
			((List<Binding4>)this.operandStack[-2 + this.stackTop]).Add((Binding4)this.operandStack[this.stackTop]);
		}
	}
}
