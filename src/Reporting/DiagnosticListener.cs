/*
 * Receives the diagnostics that a diagnostic sink passes on. A sink has one listener at a time;
 * swapping in another lets a caller try something quietly or count what it would report.
 */
using Context;

namespace Reporting
{
    public abstract class DiagnosticListener
    {
        /// <summary>
        /// Takes one diagnostic: its code, where it is, and its finished message text.
        /// </summary>
        public abstract void Report(int code, SourceLocation location, string message);
    }
}
