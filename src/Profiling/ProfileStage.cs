/*
 * Names a timed stage of a compilation for Profiler, which keeps one stopwatch per stage and
 * prints twelve of them, 0 to 11, by number. The stage names are the profiler's string-table
 * labels, so the enum names no member of its own.
 */
namespace Profiling
{
    internal enum ProfileStage
    {
    }
}
