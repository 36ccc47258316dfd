/*
 * The tokenizer's settings as the documentation writer (XmlBundling.XmlBundleWriter) sets them
 * before it parses a cross-reference. Comes into the build with XmlBundleWriter.
 */
using ArgumentLexing;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        internal ArgumentLexer GetOptions()
        {
            return tokenSource;
        }
    }
}
