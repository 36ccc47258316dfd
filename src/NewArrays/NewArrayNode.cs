/*
 * The node the parser builds at a position alone (a construct of the Extended access level). A
 * constant's initializer of this kind fails conversion without a report of its own.
 */
using Context;
using Trees2;

namespace NewArrays
{
	public class NewArrayNode : Expression2
	{
		public NewArrayNode(SourceLocation location) : base(location)
		{
		}
	}
}
