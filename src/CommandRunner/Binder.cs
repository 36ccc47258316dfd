/*
 * The compile command's context: the settings its arguments gave and the report the
 * compilation's errors and warnings go to, which the printer writes on the command's output.
 */
using Diagnostics.Reporting;
using DiagnosticPrinters;
using Sinks;

namespace CommandRunner
{
    internal class Binder
    {
        private readonly DispatchQueue settings;
        private readonly DiagnosticSink report;

        public Binder(DispatchQueue settings, RewriterBase printer)
        {
            this.settings = settings;
            report = new DiagnosticSink(printer);
        }

        public DispatchQueue GetSettings()
        {
            return settings;
        }

        public DiagnosticSink GetReport()
        {
            return report;
        }
    }
}
