/*
 * Constructor of the array proxy: an array type of the given rank over an element type, made
 * and cached per context by GetOrCreateArrayTypeProxy.
 */
namespace ArrayTypeProxies
{
	public partial class ArrayTypeProxy
	{
		public ArrayTypeProxy (ModuleCompilation.EmitContext context, ModelTypes.TypeInfo elementType, int rank) : base (elementType) {
			this.context = context;
			this.rank = rank;
			Kind = MemberKinds.TypeKind.ArrayType;
			SetElementType (elementType);
		}

		/// <summary>
		/// The element type's answers stand for the array's where the proxy has none of its own.
		/// </summary>
		public ModelTypes.TypeInfo Resolved () {
			return Inner ();
		}
	}
}
