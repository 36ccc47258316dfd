/*
 * What the documentation writer (XmlBundling.XmlBundleWriter) sets on the tokenizer of a
 * cross-reference: Mode is the character read first, put back before reading starts (the marker a
 * cross-reference begins with); Strict says the text is a cross-reference, whose type arguments are
 * a declaration's (this tokenizer reads '<' alike either way, so nothing else reads it). Comes into
 * the build with XmlBundleWriter.
 */
namespace ArgumentLexing
{
    internal partial class ArgumentLexer
    {
        public bool Strict;

        public int Mode
        {
            get { return kind; }
            set { kind = value; }
        }
    }
}
