/*
 * A text writer over another one that hands every string it writes to Rewrite first. The base
 * Rewrite returns the text unchanged; subclasses decorate it (for instance with terminal colors).
 */
using System.IO;
using System.Text;

namespace l9ocdNoZ0HDOudcDOPt
{
    public class RewriterBase : TextWriter
    {
        protected readonly TextWriter Inner;

        public RewriterBase(TextWriter inner)
        {
            Inner = inner;
        }

        public override Encoding Encoding => Inner.Encoding;

        protected virtual string Rewrite(string a)
        {
            return a;
        }

        public override void Write(char value) => Inner.Write(Rewrite(value.ToString()));

        public override void Write(string value) => Inner.Write(Rewrite(value));

        public override void WriteLine(string value) => Inner.WriteLine(Rewrite(value));

        public override void Flush() => Inner.Flush();
    }
}
