/*
 * Constructor of the expression wrapper: the wrapper takes the type and location of the node it
 * wraps.
 */
namespace ExpressionWrappers
{
	internal partial class ExpressionWrapper
	{
		public ExpressionWrapper(ExpressionModel.Expression2 inner, bool useDefaultValue)
		{
			this.inner = inner;
			this.useDefaultValue = useDefaultValue;
			Type = inner.Type;
			location = inner.GetLocation();
		}
	}
}
