/*
 * Keeps one EmitContext in a static field that any caller can read or replace.
 */
using ModuleCompilation;
namespace SharedState
{
	internal class StaticStateHolder
	{
		private static EmitContext sharedState;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public static EmitContext GetSharedState()
		{
			return sharedState;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public static void SetSharedState(object value)
		{
			// Takes object and casts it, so an argument that is not an EmitContext throws
			// InvalidCastException, while null is stored as is.
			sharedState = (EmitContext)value;
		}
	}
}
