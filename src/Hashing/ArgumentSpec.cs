/*
 * A name or token as the tokenizer (ArgumentLexing.ArgumentLexer) hands it to the parser: its text
 * (null for punctuation) and the place it starts. HashState keeps the ones made for a session in
 * its Rules array so that later parses reuse them (ArgumentLexing.ParseMode hands them out).
 */
using Context;

namespace Hashing
{
    public class ArgumentSpec
    {
        private SourceLocation location;

        public string Value { get; private set; }

        public SourceLocation GetLocation()
        {
            return location;
        }

        public SourceLocation G1OReIexya()
        {
            return location;
        }

        public SourceLocation GetPosition()
        {
            return location;
        }

        internal void Set(string value, SourceLocation location)
        {
            Value = value;
            this.location = location;
        }
    }
}
