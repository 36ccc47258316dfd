/*
 * Asks libc's isatty whether a file descriptor is a terminal.
 */
using System.Runtime.InteropServices;

namespace Features
{
    internal class TerminalDetector
    {
        [DllImport("libc", EntryPoint = "isatty")]
        private static extern int Isatty(int fd);

        public static bool IsTerminal(int a)
        {
            bool result;
            try
            {
                result = (TerminalDetector.Isatty(a) == 1);
            }
            catch
            {
                // Any failure to call into libc counts as not a terminal.
                result = false;
            }
            return result;
        }
    }
}
