/*
 * The full constructor of the conditional statement: condition, the branch taken when it holds
 * and the optional other branch.
 */
using CodeModel;
namespace BinaryNodes
{
	public partial class BinaryCodeNode
	{
		public BinaryCodeNode(ExpressionModel.Expression2 condition, CodeNode primary, CodeNode secondary, Context.SourceLocation location)
		{
			this.condition = condition;
			Primary = primary;
			Secondary = secondary;
			Target = location;
		}
	}
}
