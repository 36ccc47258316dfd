/*
 * A generic type written with its type arguments: Resolve resolves the group's members and builds
 * the instance of the generic definition over them. Null comes back when a member fails.
 */
using System.Runtime.CompilerServices;
using TypeArgumentLists;
using Context;
using ModelTypes;
using MemberContexts;
using ExpressionModel;
using Typing;

namespace GenericTypeExpressions
{
	public class NodeMatcher : TypedNode
	{
		private readonly TypeInfo definition;
		private readonly TypeGroup arguments;

		public NodeMatcher(TypeInfo definition, TypeGroup arguments, SourceLocation location)
		{
			this.definition = definition;
			this.arguments = arguments;
			this.location = location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override TypeInfo Resolve(VisitContext context, bool allowUnbound = false)
		{
			if (!arguments.ResolveMembers(context, false) || arguments.Slots == null)
			{
				return null;
			}
			state = EmitState.Type;
			type = definition.MakeGeneric(context, arguments.Slots);
			return type;
		}
	}
}
