/*
 * Base of nodes that wrap one inner expression and stand in for it (reducers, name resolvers,
 * cached binders): the inner node is kept in inner / Inner. CanCache says whether the wrapper's
 * result may be reused; the resolve and expression-tree steps are Expression2's.
 */
namespace ExpressionModel
{
	public abstract class ExpressionVisitor : Expression2
	{
		protected Expression2 inner;

		public Expression2 Inner { get { return inner; } set { inner = value; } }

		protected Expression2 eFdfHgXVif { get { return inner; } set { inner = value; } }

		protected ExpressionVisitor()
		{
		}

		protected ExpressionVisitor(Expression2 inner) : base(inner == null ? default(Context.SourceLocation) : inner.GetLocation())
		{
			this.inner = inner;
		}

		public Expression2 GetExpression()
		{
			return inner;
		}

		public virtual bool CanCache()
		{
			return true;
		}
	}
}
