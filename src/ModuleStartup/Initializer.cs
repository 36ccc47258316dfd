/*
 * The module's one-time set-up as the node and emitter constructors call it: forwards to
 * Startup.Initializer, which runs once per process.
 */
namespace ModuleStartup
{
	public static class Initializer
	{
		public static void EnsureInitialized()
		{
			Startup.Initializer.EnsureInitialized();
		}
	}
}
