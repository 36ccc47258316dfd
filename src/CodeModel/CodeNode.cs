/*
 * Abstract base for statement nodes, which are driven in passes. Transform sets isStopped from the
 * incoming state, and Match then branches on that flag to either check the node's own flow or
 * report one diagnostic. Generate wraps the subclass's EmitBody with writer calls keyed to Target.
 * Clone makes a shallow copy and hands it to CopyTo so subclasses can replace shared children.
 * Match reads what Transform wrote, so Transform must run first.
 */
using App.Tree;
using App.Visitors;
using NoOpNodes;
namespace CodeModel
{
	public abstract class CodeNode
	{
		public Context.SourceLocation Target;
		protected bool isStopped;
		protected abstract void EmitBody(ILWriting.ILWriter writer);
		protected abstract void CopyTo(TreeCloning.CloneContext cloneContext, CodeNode target);
		protected abstract bool TryMatch(FlowAnalysis.CanHandleContext matchContext);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsActive()
		{
			return !isStopped;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool CanApply(Visitation.EmitContext emitContext)
		{
			return true;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void Generate(ILWriting.ILWriter writer)
		{
			// KgMWXJiaHy receives Target before the body is written, and CloseStatement follows only
			// when GetOpenStatement() is non-null afterwards.
			writer.KgMWXJiaHy(Target);
			EmitBody(writer);
			if (writer.GetOpenStatement() != null)
			{
				writer.CloseStatement();
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CodeNode Clone(TreeCloning.CloneContext cloneContext)
		{
			// The memberwise copy still shares child nodes with the original until the subclass's
			// CopyTo replaces them.
			object obj = MemberwiseClone();
			CodeNode clone = (CodeNode)obj;
			CopyTo(cloneContext, clone);
			return clone;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual ExpressionModel.Expression2 ReportError(Data.Options.OptionSet options)
		{
			// The base version reports diagnostic 834 at Target and gives callers null.
			options.GetSiblingCursor().t754Bqt9pBo(834, Target, Messages.StringTable.XXj41KveaYT(184896));
			return null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual object Accept(NodeVisitor visitor)
		{
			return visitor.Visit(this);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool Match(FlowAnalysis.CanHandleContext matchContext)
		{
			// A stopped node clears the context flag and checks its own body, and a LayoutNode
			// always checks its body. Any other node returns true, and it reaches the report below
			// only when it is not a no-op and neither Target.IsNone() nor
			// matchContext.IsUnreachableReported() holds.
			if (isStopped)
			{
				matchContext.SetUnreachableReported(false);
				return TryMatch(matchContext);
			}
			if (this is LayoutNode)
			{
				return TryMatch(matchContext);
			}
			if (this is NoOpCodeNode)
			{
				return true;
			}
			if (Target.IsNone())
			{
				return true;
			}
			if (matchContext.IsUnreachableReported())
			{
				return true;
			}
			// Reports diagnostic 162 with argument 2 and then sets the context flag, but the node
			// still counts as matched.
			matchContext.XeFxtNhMdZ().ct44BWC4fBr(162, 2, Target, Messages.StringTable.XXj41KveaYT(185060));
			matchContext.SetUnreachableReported(true);
			return true;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual Reachability.ExpressionNode Transform(Reachability.ExpressionNode state)
		{
			// The state is returned unchanged, and isStopped is only ever set here, never cleared.
			if (!state.PNpSX6xx0Y())
			{
				isStopped = true;
			}
			return state;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void ProcessList(Visitation.EmitContext emitContext, LayoutNode scope)
		{
			if (emitContext.Reference.Context.GetOwner() != scope.Context.GetOwner())
			{
				emitContext.GetSiblingCursor().t754Bqt9pBo(1632, Target, Messages.StringTable.XXj41KveaYT(185114));
				return;
			}
			// Walks parents from emitContext.Reference toward scope. With Reference → A → scope
			// and A pinned, ReportFailure reports 157. Reference → scope reports nothing, and a
			// chain that ends before reaching scope reports nothing either.
			for (LayoutNode node = emitContext.Reference; node != null; node = node.Parent)
			{
				if (node == scope)
				{
					return;
				}
				if (node.IsPinned())
				{
					ReportFailure(emitContext);
					return;
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void ReportFailure(Visitation.EmitContext emitContext)
		{
			emitContext.GetSiblingCursor().t754Bqt9pBo(157, Target, Messages.StringTable.XXj41KveaYT(185222));
		}
	}
}
