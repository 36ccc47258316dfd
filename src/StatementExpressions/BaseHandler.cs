/*
 * Base of expressions that may stand as statements (calls, assignments, increments, object
 * initializers): besides emitting their value they can be emitted for their effect alone, leaving
 * nothing on the stack (VisitVoid: by default the value is emitted and popped).
 */
using ILWriting;
namespace StatementExpressions
{
	public abstract class BaseHandler : ExpressionModel.Expression2
	{
		public virtual void EmitStatement(ILWriter writer)
		{
			VisitVoid(writer);
		}
	}
}
