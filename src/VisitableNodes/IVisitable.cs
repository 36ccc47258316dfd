/*
 * A node that a NodeVisitor can visit: Accept hands the node to the visitor's matching Visit
 * overload and returns what the visitor returns. Expression nodes get Accept from Expression2.
 */
namespace VisitableNodes
{
	public interface IVisitable
	{
		object Accept(App.Visitors.NodeVisitor visitor);
	}
}
