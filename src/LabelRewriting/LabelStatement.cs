/*
 * A jump-label node in an IL-emitting expression tree: it lazily defines one IL label and marks it
 * when its body is emitted. During the apply pass it resolves its optional target expression and
 * caches the value. Resolution does one of three things: wraps the target in a call node, keeps a
 * diagnostic writer as it is, or converts the value to the emit state's target type. Only a
 * successful resolution registers the node with the emit state. Cloning deep-copies only the
 * target expression.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Visitation;
using Dynamic.Conversion;
using Diagnostics;
using FlowAnalysis;
using Data.Options;
using App.Visitors;
using Context;
using ExpressionModel;
using CodeModel;
using Messages;
using TreeCloning;
using ILWriting;
using Emitting;
using CallNodes;

namespace LabelRewriting
{
	public class LabelStatement : CodeNode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTargetNull()
		{
			return this.target == null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Expression2 GetTarget()
		{
			return this.target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SourceLocation GetLocation()
		{
			return this.Target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ValueNode GetCachedResult()
		{
			return this.cachedResult;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetCachedResult(ValueNode a)
		{
			this.cachedResult = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetIsStackSpilled()
		{
			return this.isStackSpilled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetIsStackSpilled(bool a)
		{
			this.isStackSpilled = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetIsPinned()
		{
			return this.isPinned;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetIsPinned(bool a)
		{
			this.isPinned = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Label GetOrDefineLabel(ILWriter a)
		{
			// The label is defined once and reused, so branches that fetched it earlier and the
			// later MarkLabel all refer to the same IL label.
			if (this.label == null)
			{
				this.label = new Label?(a.DefineLabel());
			}
			return this.label.Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void EmitBody(ILWriter a)
		{
			a.MarkLabel(this.GetOrDefineLabel(a));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool TryMatch(CanHandleContext a)
		{
			// Both paths return false; when pinned, the current item is stored as the context's
			// result first.
			if (!this.GetIsPinned())
			{
				return false;
			}
			a.SetResult(a.GetCurrent());
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanApply(EmitContext a)
		{
			// CanApply returns true even when resolution fails; a failure only skips registering
			// the label.
			if (this.TryResolve(a))
			{
				a.GetEmitState().RegisterLabel(a, this);
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryResolve(EmitContext a)
		{
			if (this.IsTargetNull())
			{
				// With no target there is nothing to resolve, so the label still gets registered.
				return true;
			}
			IEmitState state = a.GetEmitState();
			if (this.GetIsStackSpilled())
			{
				// When the stack is spilled, the target is replaced by a resolved call on the
				// state's call target, and a null result means failure.
				this.target = new CallNode(state.GetCallTarget(), this.target, this.Target).Resolve(a);
				return this.target != null;
			}
			ValueNode value = this.target.Resolve(a) as ValueNode;
			if (value == null)
			{
				return false;
			}
			// Diagnostic writers are cached as they are, without conversion.
			if (state.AllowsDiagnostics() && value is DiagnosticWriter)
			{
				this.cachedResult = value;
				return true;
			}
			if (state.ShouldWrapInCall())
			{
				// This branch returns true without checking the resolved call and leaves
				// cachedResult unchanged.
				this.target = new CallNode(state.GetCallTarget(), this.target, this.Target).Resolve(a);
				return true;
			}
			// Otherwise the value is converted to the state's TargetType, and a null conversion
			// fails resolution.
			this.cachedResult = value.GetOrCreateConversion(a, state.TargetType);
			return this.cachedResult != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitExpressionTrace(OptionSet a, LabelStatement b)
		{
			a.GetSiblingCursor().ReportLocation(b.Target, null);
			a.GetSiblingCursor().ReportMessage(152, this.Target, StringTable.Get(192296), this.FormatCachedResult());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CopyTo(CloneContext a, CodeNode b)
		{
			LabelStatement labelStatement = (LabelStatement)b;
			if (this.target != null)
			{
				labelStatement.target = this.target.Clone(a);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Accept(NodeVisitor a)
		{
			return a.Visit(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string FormatCachedResult()
		{
			string text;
			// cachedResult stays null for a missing target or for the call-wrapping paths, so the
			// fallback text is used.
			if (this.cachedResult == null)
			{
				text = StringTable.Get(61496);
			}
			else
			{
				text = this.cachedResult.GetDisplayName();
			}
			return string.Format(StringTable.Get(192410), text);
		}

		private ValueNode cachedResult;

		private Expression2 target;

		private Label? label;

		private bool isStackSpilled;

		private bool isPinned;

		/// <summary>
		/// The statement with its optional target expression and where it stands.
		/// </summary>
		public LabelStatement(Expression2 target, SourceLocation location)
		{
			this.target = target;
			this.Target = location;
		}
	}
}
