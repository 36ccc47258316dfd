/*
 * The binder of the property accessor operation bound at run time: the one BuildMembers builds.
 */
namespace Emitting
{
	internal partial class ExpressionEmitter
	{
		protected override ExpressionModel.Expression2 CreateCallSiteBinder(Data.Options.OptionSet options, Compilation.NodeList arguments)
		{
			return BuildMembers(options, arguments);
		}
	}
}
