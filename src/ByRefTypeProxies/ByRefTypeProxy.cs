/*
 * Constructor of the by-reference proxy over an element type.
 */
namespace ByRefTypeProxies
{
	internal partial class ByRefTypeProxy
	{
		public ByRefTypeProxy (Descriptors2.TypeInfo elementType) : base (elementType) {
			Kind = deAGXGyztDnnCg6w7SE.TypeKind.ByRef;
			SetElementType (elementType);
		}
	}
}
