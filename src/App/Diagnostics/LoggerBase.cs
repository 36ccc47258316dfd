/*
 * The base of the parser's trace loggers. The trace methods live on the concrete logger
 * (DiagnosticLogger); the base only gives the kind a common type.
 */
namespace App.Diagnostics
{
    internal abstract class LoggerBase
    {
    }
}
