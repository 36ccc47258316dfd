/*
 * Constructor of the pointer proxy over an element type.
 */
namespace PointerTypeProxies
{
	internal partial class PointerTypeProxy
	{
		public PointerTypeProxy (ModelTypes.TypeInfo elementType) : base (elementType) {
			SetElementType (elementType);
		}
	}
}
