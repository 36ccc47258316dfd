/*
 * Base of protected-region statements (try-finally and the statements that expand to one): the
 * guarded code is Inner. Generating writes the region as begin, Inner (EmitBody), the start of
 * the finally part (CompleteEmit, which may decline), the cleanup (EmitEntry) and the end. The
 * CodeNode passes map onto the region's members: CanApply onto EmitScope, TryMatch onto TryRelease
 * and Transform onto VisitNode.
 */
using ILWriting;
using Reachability;
namespace ScopeEmission
{
	public abstract class ScopeEmitter : CodeModel.CodeNode
	{
		public CodeModel.CodeNode Inner;

		// Position of this region among the open regions of the method; -1 until assigned.
		public int ScopeIndex = -1;

		protected abstract bool TryRelease(FlowAnalysis.CanHandleContext context);

		public abstract void EmitEntry(ILWriter writer);

		// Resolves the guarded code, inside which jumps and returns leave the region.
		public virtual bool EmitScope(Visitation.EmitContext context)
		{
			using (context.Set(Data.Options.OptionSet.OptionFlags.Init))
			{
				return Inner.CanApply(context);
			}
		}

		// The guarded code's end state; a subclass combines it with its cleanup's.
		public virtual ExpressionNode VisitNode(ExpressionNode state)
		{
			base.Transform(state);
			return Inner.Transform(state);
		}

		public virtual void VisitNode(ILWriter writer)
		{
			EmitGuardedBody(writer);
		}

		protected virtual void EmitPrologue(ILWriter writer)
		{
			writer.BeginExceptionBlock();
		}

		// Opens the finally part; false when the subclass emits the cleanup outside one.
		protected virtual bool CompleteEmit(ILWriter writer)
		{
			writer.BeginFinallyBlock();
			return true;
		}

		protected void EmitGuardedBody(ILWriter writer)
		{
			EmitPrologue(writer);
			EmitBody(writer);
			bool inFinally = CompleteEmit(writer);
			EmitEntry(writer);
			if (inFinally)
			{
				writer.EndExceptionBlock();
			}
		}

		public override void Generate(ILWriter writer)
		{
			writer.KgMWXJiaHy(Target);
			VisitNode(writer);
			if (writer.GetOpenStatement() != null)
			{
				writer.CloseStatement();
			}
		}

		public sealed override bool CanApply(Visitation.EmitContext context)
		{
			return EmitScope(context);
		}

		protected sealed override bool TryMatch(FlowAnalysis.CanHandleContext context)
		{
			return TryRelease(context);
		}

		public sealed override ExpressionNode Transform(ExpressionNode state)
		{
			return VisitNode(state);
		}
	}
}
