/*
 * Constructor of the by-reference proxy over an element type.
 */
namespace ByRefTypeProxies
{
	internal partial class ByRefTypeProxy
	{
		public ByRefTypeProxy (ModelTypes.TypeInfo elementType) : base (elementType) {
			Kind = MemberKinds.TypeKind.ByRef;
			SetElementType (elementType);
		}
	}
}
