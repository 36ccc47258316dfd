/*
 * One-time set-up that emitters, visitors and the string table ask for before first use: it runs once per
 * process, and later calls return at once.
 */
namespace Startup
{
	public static class Initializer
	{
		private static bool initialized;

		private static readonly object gate = new object();

		public static void Initialize()
		{
			EnsureInitialized();
		}

		public static void EnsureInitialized()
		{
			if (initialized)
			{
				return;
			}
			lock (gate)
			{
				initialized = true;
			}
		}
	}
}
