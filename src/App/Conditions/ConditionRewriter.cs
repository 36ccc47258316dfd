/*
 * Builds a while loop statement whose condition is tested before each pass. Matches resolves the
 * condition. A ValueNode condition sets neverRuns when IsExactType is true, and runsForever
 * otherwise. EmitInstructions then marks just the constant condition, a top-tested endless loop, or a loop
 * that jumps down to a bottom test. During analysis, Collect stores the assignment vector at each
 * break, and IsReachable merges those vectors into the state after the loop.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using App.Visitors;
using BitSets;
using CodeModel;
using TreeCloning;
using Dynamic.Conversion;
using Expressions;
using ILWriting;
using Reachability;
using Statements;
using ExpressionModel;
using Visitation;
using FlowAnalysis;

namespace App.Conditions
{
	public class ConditionRewriter : Emitter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Matches(EmitContext a)
		{
			bool flag = true;
			this.Handler = this.Handler.Resolve(a);
			// A condition that fails to resolve makes Matches return false, even when base.Matches
			// succeeds.
			if (this.Handler == null)
			{
				flag = false;
			}
			ValueNode valueNode = this.Handler as ValueNode;
			if (valueNode != null)
			{
				this.neverRuns = valueNode.IsExactType();
				this.runsForever = !this.neverRuns;
			}
			flag &= base.Matches(a);
			return flag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void EmitInstructions(ILWriter a)
		{
			if (this.neverRuns)
			{
				// neverRuns marks only the constant condition's place and emits no body or labels.
				this.Handler.MarkSequencePoint(a);
				return;
			}
			Label label = a.ContinueLabel;
			Label label2 = a.BreakLabel;
			a.ContinueLabel = a.DefineLabel();
			a.BreakLabel = a.DefineLabel();
			if (this.Handler is ValueNode)
			{
				a.MarkLabel(a.ContinueLabel);
				// RequiresNop decides whether a Nop is placed at the loop head.
				if (a.RequiresNop())
				{
					a.Emit(OpCodes.Nop);
				}
				// A constant condition leaves no value: only its place is marked.
				this.Handler.MarkSequencePoint(a);
				this.GetBody().Generate(a);
				a.Emit(OpCodes.Br, a.ContinueLabel);
			}
			else
			{
				Label label3 = a.DefineLabel();
				// For a general condition, the code jumps straight to the test at the bottom, so
				// the first check happens before the body runs.
				a.Emit(OpCodes.Br, a.ContinueLabel);
				a.MarkLabel(label3);
				this.Handler.Prepare(a);
				this.GetBody().Generate(a);
				a.MarkLabel(a.ContinueLabel);
				a.MarkSequencePoint(this.Target);
				// The branch back to the body start at label3 is taken while the condition is
				// true.
				this.Handler.EmitBranch(a, label3, true);
			}
			a.MarkLabel(a.BreakLabel);
			a.ContinueLabel = label;
			a.BreakLabel = label2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsReachable(CanHandleContext a)
		{
			this.Handler.Analyze(a);
			// By default, the exit state is a copy of the initial vector.
			BitVector bitVector = new BitVector(a.GetInitialVector());
			a.RestoreVector(a.GetSavedVector());
			this.GetBody().Match(a);
			if (this.breakVectors != null)
			{
				// When breaks were collected, the exit state is their BitVector.And instead.
				// Clearing the list keeps a later analysis from reusing old vectors.
				bitVector = BitVector.And(this.breakVectors);
				this.breakVectors = null;
			}
			a.SetCurrentVector(bitVector);
			return this.runsForever && !this.hasBreak;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionNode Rewrite(ExpressionNode a)
		{
			// An incoming unreachable state is passed through without transforming the body.
			if (a.IsUnreachable())
			{
				return a;
			}
			base.Rewrite(a);
			if (this.neverRuns)
			{
				// The body is still transformed, but it is given an unreachable state.
				this.GetBody().Transform(ExpressionNode.CreateUnreachable());
				return a;
			}
			this.GetBody().Transform(a);
			if (this.runsForever && !this.hasBreak)
			{
				return ExpressionNode.CreateUnreachable();
			}
			return a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CopyTo(CloneContext a, CodeNode b)
		{
			ConditionRewriter conditionRewriter = (ConditionRewriter)b;
			conditionRewriter.Handler = this.Handler.Clone(a);
			conditionRewriter.SetBody(this.GetBody().Clone(a));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Accept(NodeVisitor a)
		{
			return a.Visit(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Collect(CanHandleContext a)
		{
			// Vectors are recorded only for an endless loop, so breakVectors stays null otherwise
			// and IsReachable keeps the initial vector.
			if (!this.runsForever)
			{
				return;
			}
			if (this.breakVectors == null)
			{
				this.breakVectors = new List<BitVector>();
			}
			this.breakVectors.Add(a.GetCurrentVector());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void MarkBreak()
		{
			this.hasBreak = true;
		}

		public Expression2 Handler;

		private bool neverRuns;

		private bool runsForever;

		private bool hasBreak;

		private List<BitVector> breakVectors;

		/// <summary>
		/// A while loop: its condition, its body (null where the parser recovered from a missing one) and
		/// where the statement starts.
		/// </summary>
		public ConditionRewriter(Expression2 condition, CodeNode body, Context.SourceLocation location)
		{
			this.Handler = condition;
			SetBody(body);
			this.Target = location;
		}
	}
}
