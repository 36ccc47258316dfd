/*
 * Base for loop statements: holds the loop body and is the target that break and continue
 * statements inside it jump to. Matches resolves the body with this loop set as the context's
 * break and continue target. The CodeNode passes map onto the loop's own members: EmitBody onto
 * EmitInstructions, TryMatch onto IsReachable and Transform onto Rewrite. A break records its
 * assignment state here through Match, which hands it to Collect.
 */
using ILWriting;
using Reachability;
using Visitation;
using FlowAnalysis;
namespace CodeModel
{
	public abstract class Emitter : CodeNode
	{
		private CodeNode body;

		public CodeNode GetBody()
		{
			return body;
		}

		public void SetBody(CodeNode value)
		{
			body = value;
		}

		// The node that break and continue leave: the loop body.
		public CodeNode GetNode()
		{
			return body;
		}

		protected abstract void EmitInstructions(ILWriter writer);

		protected abstract bool IsReachable(CanHandleContext context);

		public virtual bool Matches(EmitContext context)
		{
			Emitter breakTarget = context.GetBreakTarget();
			Emitter continueTarget = context.GetContinueTarget();
			context.SetBreakTarget(this);
			context.SetContinueTarget(this);
			bool result = body.CanApply(context);
			context.SetBreakTarget(breakTarget);
			context.SetContinueTarget(continueTarget);
			return result;
		}

		public virtual ExpressionNode Rewrite(ExpressionNode state)
		{
			return base.Transform(state);
		}

		// Called for each break that leaves this loop, with the state at the break.
		public virtual void Collect(CanHandleContext context)
		{
		}

		public virtual void MarkBreak()
		{
		}

		public virtual void MarkContinue()
		{
		}

		// A break statement hands its state to the loop it leaves; the loop itself is analysed
		// where it stands, through CodeNode.Match.
		public new bool Match(CanHandleContext context)
		{
			Collect(context);
			return true;
		}

		public sealed override bool CanApply(EmitContext context)
		{
			return Matches(context);
		}

		protected sealed override void EmitBody(ILWriter writer)
		{
			EmitInstructions(writer);
		}

		protected sealed override bool TryMatch(CanHandleContext context)
		{
			return IsReachable(context);
		}

		public sealed override ExpressionNode Transform(ExpressionNode state)
		{
			return Rewrite(state);
		}
	}
}
