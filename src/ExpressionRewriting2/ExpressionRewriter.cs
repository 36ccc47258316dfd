/*
 * Resolves a node's type by wrapping the operand type in one passthrough node and matching that
 * group against a target type taken from the visit context. Null comes back when the context
 * yields no target type.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 109
namespace ExpressionRewriting2
{
	internal class ExpressionRewriter : Typing.TypedNode
	{
		public ExpressionRewriter(Descriptors2.TypeInfo operandType, Context.SourceLocation location)
		{
			this.operandType = operandType;
			this.location = location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Descriptors2.TypeInfo Resolve(Reflection2.VisitContext a, bool b = false)
		{
			NODyITWjuS = Trees2.EmitState.Resolving;
			Descriptors2.TypeInfo targetType = a.GetCursor().LUD45EsaD0V().mRo4KvLqH67.NI14hqvgvcl();
			if (targetType == null)
			{
				return null;
			}
			CodeModel2.TypeGroup group = new CodeModel2.TypeGroup(new Syntax.ExpressionNode[]
			{
				new Rewriting.PassthroughNode(operandType, fVQyfuNfgR)
			});
			rUjBrg6GgtDCAglaCNR.NodeMatcher matcher = new rUjBrg6GgtDCAglaCNR.NodeMatcher(targetType, group, fVQyfuNfgR);
			// The matcher's result is kept in gQSyyqMeb0 as well as returned.
			gQSyyqMeb0 = matcher.Resolve(a, false);
			return gQSyyqMeb0;
		}

		private readonly Descriptors2.TypeInfo operandType;
	}
}
