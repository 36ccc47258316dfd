/*
 * Makes the located tokens (Hashing.ArgumentSpec) that ArgumentLexer gives the parser as the
 * values of names, keywords and punctuation.
 */
using Context;
using Hashing;

namespace ArgumentLexing
{
    internal class ParseMode
    {
        public ArgumentSpec Create(string value, SourceLocation location)
        {
            return new ArgumentSpec(value, location);
        }
    }
}
