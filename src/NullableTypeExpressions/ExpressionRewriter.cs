/*
 * Resolves a node's type by wrapping the operand type in one passthrough node and matching that
 * group against a target type taken from the visit context. Null comes back when the context
 * yields no target type.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 109
namespace NullableTypeExpressions
{
	internal class ExpressionRewriter : Typing.TypedNode
	{
		public ExpressionRewriter(ModelTypes.TypeInfo operandType, Context.SourceLocation location)
		{
			this.operandType = operandType;
			this.location = location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ModelTypes.TypeInfo Resolve(MemberContexts.VisitContext a, bool b = false)
		{
			NODyITWjuS = ExpressionModel.EmitState.Resolving;
			ModelTypes.TypeInfo targetType = a.GetCursor().LUD45EsaD0V().mRo4KvLqH67.NI14hqvgvcl();
			if (targetType == null)
			{
				return null;
			}
			TypeArgumentLists.TypeGroup group = new TypeArgumentLists.TypeGroup(new Syntax.ExpressionNode[]
			{
				new Rewriting.PassthroughNode(operandType, fVQyfuNfgR)
			});
			GenericTypeExpressions.NodeMatcher matcher = new GenericTypeExpressions.NodeMatcher(targetType, group, fVQyfuNfgR);
			// The matcher's result is kept in gQSyyqMeb0 as well as returned.
			gQSyyqMeb0 = matcher.Resolve(a, false);
			return gQSyyqMeb0;
		}

		private readonly ModelTypes.TypeInfo operandType;
	}
}
