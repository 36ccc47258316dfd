/*
 * Node that already stands for a type. Simplify and Rewrite call Resolve for its side effects and
 * return the node itself. Equality and hashing go by Type alone, so two nodes naming the same type
 * count as equal.
 */
using System;
using System.Runtime.CompilerServices;
using Data.Options;
using MemberContexts;
using Syntax;
using ExpressionModel;

namespace Typing
{
	public abstract class TypedNode : ExpressionNode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sealed override ExpressionNode Simplify(VisitContext context, bool allowUnbound)
		{
			Resolve(context);
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sealed override Expression2 Rewrite(OptionSet options)
		{
			Resolve(options, false);
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			TypedNode item = obj as TypedNode;
			if (item == null)
			{
				return false;
			}
			return Type == item.Type;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			// Hashes Type alone so that it agrees with Equals.
			return Type.GetHashCode();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected TypedNode()
		{
		}
	}
}
