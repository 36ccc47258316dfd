/*
 * A listener that only counts the diagnostics it receives, so a caller can tell whether a trial
 * produced any.
 */
using Context;

namespace Reporting.Counting
{
    public class CountingListener : DiagnosticListener
    {
        private int count;

        public override void Report(int code, SourceLocation location, string message)
        {
            count++;
        }

        public int GetCount()
        {
            return count;
        }
    }
}
