/*
 * A node whose emit state (ExpressionModel.EmitState) callers read to see how far it has been processed.
 */
namespace Abstractions
{
	public interface IStateTracked
	{
	}
}
