/*
 * Type tests the state-machine emitter makes on a method's return type. A task-like type with a
 * builder of its own (named by an attribute on the type) is not recognised, so every return type
 * takes the standard builders.
 */
namespace ILWeaving
{
	internal static class ObjectExtensions
	{
		public static bool HasCustomBuilder(ModelTypes.TypeInfo type)
		{
			return false;
		}
	}
}
