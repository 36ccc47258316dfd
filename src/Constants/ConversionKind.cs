/*
 * Which conversions a conversion search may use (ExpressionBuilder.FindConversion).
 */
namespace Constants
{
	public enum ConversionKind
	{
		Implicit
	}
}
