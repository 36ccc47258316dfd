/*
 * Prints the compiler's diagnostics on a text writer, one line each: where it is (when it has a
 * place), its code and its text. Every line goes through Rewrite first; the base returns it
 * unchanged, subclasses decorate it (for instance with terminal colors).
 */
using System.IO;
using Context;

namespace DiagnosticPrinters
{
    public class RewriterBase : Reporting.DiagnosticListener
    {
        protected readonly TextWriter Inner;

        public RewriterBase(TextWriter inner)
        {
            Inner = inner;
        }

        protected virtual string Rewrite(string a)
        {
            return a;
        }

        public override void Report(int code, SourceLocation location, string message)
        {
            string place = location.ToString();
            string line = code + ": " + message;
            if (place.Length > 0)
            {
                line = place + ": " + line;
            }
            Inner.WriteLine(Rewrite(line));
        }
    }
}
