/*
 * Base of protected-region statements built with their source location (try with catch clauses).
 */
namespace ProtectedRegionStatements
{
	public abstract class BaseRewriter : CodeModel.CodeNode
	{
		protected BaseRewriter(Context.SourceLocation location)
		{
			Target = location;
		}
	}
}
