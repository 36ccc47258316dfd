/*
 * A listener that drops every diagnostic, for lookups that only probe.
 */
using Context;

namespace Reporting.Silent
{
    public class NullListener : DiagnosticListener
    {
        public override void Report(int code, SourceLocation location, string message)
        {
            // Dropping the diagnostic is this listener's whole purpose.
            return;
        }
    }
}
