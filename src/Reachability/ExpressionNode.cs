/*
 * The flow state that statements thread through Transform: whether the point reached is
 * unreachable. The default value is a reachable state; a return, break, continue or endless loop
 * yields an unreachable one, and two branches joined with & stay unreachable only when both are.
 */
namespace Reachability
{
	public struct ExpressionNode
	{
		private bool unreachable;

		private ExpressionNode(bool unreachable)
		{
			this.unreachable = unreachable;
		}

		public static ExpressionNode CreateUnreachable()
		{
			return new ExpressionNode(true);
		}

		// An empty set of incoming paths: nothing reaches the code that follows.
		public static ExpressionNode CreateEmpty()
		{
			return new ExpressionNode(true);
		}

		public static ExpressionNode nr6SHDTRPw()
		{
			return new ExpressionNode(true);
		}

		public bool IsUnreachable()
		{
			return unreachable;
		}

		public bool IsComplete()
		{
			return unreachable;
		}

		public bool IsTerminal()
		{
			return unreachable;
		}

		public bool PNpSX6xx0Y()
		{
			return unreachable;
		}

		// A protected region: its end is unreachable when either the guarded code's or the
		// cleanup's end is.
		public static ExpressionNode operator |(ExpressionNode a, ExpressionNode b)
		{
			return new ExpressionNode(a.unreachable || b.unreachable);
		}

		public static ExpressionNode operator &(ExpressionNode a, ExpressionNode b)
		{
			return new ExpressionNode(a.unreachable && b.unreachable);
		}
	}
}
