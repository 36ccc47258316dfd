/*
 * The type written as `var`: it stands for the type of the initializer. No declared type takes
 * its place here, so Walk reports that the type is to be inferred and Bind takes the initializer's
 * type as the type this expression names.
 */
using Context;
using MemberContexts;
namespace App.Traversal
{
	public class ChildWalker : Syntax.ExpressionNode
	{
		private ModelTypes.TypeInfo inferred;

		public ChildWalker(SourceLocation location)
		{
			this.location = location;
		}

		// False while the type is still to be inferred from the initializer.
		public bool Walk(Visitation.EmitContext context)
		{
			return inferred != null;
		}

		public void Bind(Visitation.EmitContext context, ExpressionModel.Expression2 initializer)
		{
			inferred = initializer.Type;
			type = inferred;
		}

		// Names a type only once Bind has given it one.
		public override Syntax.ExpressionNode Simplify(VisitContext context, bool allowUnbound)
		{
			return inferred == null ? null : new global::Rewriting.PassthroughNode(inferred, location);
		}
	}
}
