/*
 * Builds a do-while loop statement: the body runs first and the condition is tested at the bottom.
 * Matches resolves the condition into Handler. IsReachable and Rewrite use the hasBreak and
 * hasContinue flags that MarkBreak and MarkContinue set. EmitInstructions writes the IL. A
 * condition that is a ValueNode is handled as a constant: if IsExactType is false, the loop always
 * branches back to the top; otherwise it falls through after one pass.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using App.Visitors;
using CodeGen;
using CodeModel;
using TreeCloning;
using Context;
using Dynamic.Conversion;
using Expressions;
using ILWriting;
using Reachability;
using Statements;
using ExpressionModel;
using Visitation;
using FlowAnalysis;

namespace App.Rewriting
{
	public class BranchRewriter : Emitter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Matches(EmitContext a)
		{
			bool result = base.Matches(a);
			// Handler is replaced by its resolved form, so later passes see the resolved
			// condition.
			this.Handler = this.Handler.Resolve(a);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void EmitInstructions(ILWriter a)
		{
			Label label = a.DefineLabel();
			// The enclosing loop's targets are saved here and restored at the end. Nested loops
			// then get their own break and continue targets.
			Label label2 = a.ContinueLabel;
			Label label3 = a.BreakLabel;
			a.ContinueLabel = a.DefineLabel();
			a.BreakLabel = a.DefineLabel();
			a.MarkLabel(label);
			this.GetBody().Generate(a);
			// A continue jumps here, to the condition test, not back to the top.
			a.MarkLabel(a.ContinueLabel);
			a.MarkSequencePoint(this.CurrentScope);
			ValueNode valueNode = this.Handler as ValueNode;
			if (valueNode != null)
			{
				bool flag = !valueNode.IsExactType();
				this.Handler.MarkSequencePoint(a);
				// When IsExactType is false, the condition's place is marked (a constant leaves
				// no value) and then an unconditional branch to the top follows.
				if (flag)
				{
					a.Emit(OpCodes.Br, label);
				}
			}
			else
			{
				// The branch back to the top is taken when the condition is true.
				this.Handler.EmitBranch(a, label, true);
			}
			a.MarkLabel(a.BreakLabel);
			a.ContinueLabel = label2;
			a.BreakLabel = label3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsReachable(CanHandleContext a)
		{
			bool flag = this.GetBody().Match(a);
			this.Handler.Analyze(a);
			// The assignment state after the loop is reset to the initial vector.
			a.SetCurrentVector(a.GetInitialVector());
			// Returns true only when there is no break and either the body's Analyze returned true
			// with no continue, or the condition is a ValueNode whose IsExactType is false.
			if (flag && !this.hasContinue)
			{
				return !this.hasBreak;
			}
			if (this.hasBreak)
			{
				return false;
			}
			ValueNode valueNode = this.Handler as ValueNode;
			if (valueNode == null || valueNode.IsExactType())
			{
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ExpressionNode Rewrite(ExpressionNode a)
		{
			base.Rewrite(a);
			ExpressionNode expressionNode = this.GetBody().Transform(a);
			if (expressionNode.IsUnreachable() && !this.hasContinue)
			{
				// The body never reaches the bottom and nothing continues, so the condition is
				// never evaluated. It is wrapped in UnsupportedEmitter.
				this.Handler = new UnsupportedEmitter(this.Handler);
				if (this.hasBreak)
				{
					return a;
				}
				return ExpressionNode.CreateUnreachable();
			}
			if (this.hasBreak)
			{
				return a;
			}
			ValueNode valueNode = this.Handler as ValueNode;
			if (valueNode != null && !valueNode.IsExactType())
			{
				return ExpressionNode.CreateUnreachable();
			}
			return a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CopyTo(CloneContext a, CodeNode b)
		{
			BranchRewriter branchRewriter = (BranchRewriter)b;
			branchRewriter.SetBody(this.GetBody().Clone(a));
			branchRewriter.Handler = this.Handler.Clone(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Accept(NodeVisitor a)
		{
			return a.Visit(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void MarkBreak()
		{
			this.hasBreak = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void MarkContinue()
		{
			this.hasContinue = true;
		}

		public SourceLocation CurrentScope
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.currentScope;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				this.currentScope = value;
			}
		}

		public Expression2 Handler;

		private bool hasContinue;

		private bool hasBreak;

		private SourceLocation currentScope;

		/// <summary>
		/// A do-while loop: its body, its condition (null where the parser recovered from a missing one),
		/// where the statement starts and where its condition part starts.
		/// </summary>
		public BranchRewriter(CodeNode body, Expression2 condition, SourceLocation location, SourceLocation conditionLocation)
		{
			SetBody(body);
			this.Handler = condition;
			this.Target = location;
			this.currentScope = conditionLocation;
		}
	}
}
