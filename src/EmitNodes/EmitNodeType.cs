/*
 * An explicit block: a brace-delimited scope that nested blocks name as their Root. It records
 * whether the block was written by the user or made by the compiler, whether it is empty, and it
 * can be invalidated when the parser gives up on it.
 */
using App.Tree;
using Context;
namespace EmitNodes
{
	public class EmitNodeType : LayoutNode
	{
		private bool implicitBlock;

		private bool synthesized;

		private bool invalid;

		private bool usesThis;

		private bool hasCaptures;

		private bool requiresDispatch;

		private bool released;

		public EmitNodeType(LayoutNode parent, SourceLocation start, SourceLocation end) : base(parent, start, end)
		{
			Root = this;
		}

		public EmitNodeType(LayoutNode parent, SourceLocation start, SourceLocation end, bool implicitBlock, bool synthesized) : this(parent, start, end)
		{
			this.implicitBlock = implicitBlock;
			this.synthesized = synthesized;
		}

		public bool IsImplicit()
		{
			return implicitBlock;
		}

		public bool IsSynthesized()
		{
			return synthesized;
		}

		public bool IsEmpty()
		{
			return Children.Count == 0;
		}

		// A block that holds no statement produces no code of its own.
		public bool IsVoid()
		{
			return Children.Count == 0 || invalid;
		}

		// Set when code in the block refers to this, or captures a local of an enclosing body (a
		// use of this in an anonymous body releases the blocks around it: ExpressionRewriter.ReleaseScope).
		public bool UsesThis()
		{
			return usesThis || released;
		}

		public bool HasCaptures()
		{
			return hasCaptures;
		}

		// Marks the block as a finally body, which control may not leave by a jump.
		public void Prepare()
		{
			flags |= LayoutNode.NodeFlags.FinallyBlock;
		}

		// A cleanup body that suspends (awaits) must be emitted outside the finally handler and
		// reached through an exit switch.
		public bool RequiresDispatch()
		{
			return requiresDispatch;
		}

		// Set on the blocks enclosing an anonymous body whose captures have been hoisted.
		public bool IsReleased()
		{
			return released;
		}

		public void SetReleased(bool value)
		{
			released = value;
		}

		public void MarkReleased(bool value)
		{
			released = value;
		}

		// Marks the block as one that holds a yield return; the body it belongs to is then an
		// iterator.
		public void Invalidate()
		{
			invalid = true;
			if (Context != null)
			{
				Context.GetState().SetModified(true);
			}
		}

		public bool IsInvalid()
		{
			return invalid;
		}

		// The emit target of the method this block belongs to, found through its host.
		public Targets.EmitTarget FindTarget()
		{
			for (LayoutNode node = this; node != null; node = node.Parent)
			{
				Hosting.EmitterHost host = node as Hosting.EmitterHost;
				if (host != null && host.GetTarget() != null)
				{
					return host.GetTarget();
				}
			}
			return null;
		}
	}
}
