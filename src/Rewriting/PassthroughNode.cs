/*
 * Resolve returns the stored type as is, with no lookup or diagnostics.
 */
using System.Runtime.CompilerServices;
using Context;
using ModelTypes;
using MemberContexts;
using Typing;

namespace Rewriting
{
	public class PassthroughNode : TypedNode
	{
		public PassthroughNode(TypeInfo type, SourceLocation location)
		{
			this.type = type;
			this.location = location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sealed override TypeInfo Resolve(VisitContext context, bool allowUnbound = false)
		{
			return type;
		}
	}
}
