/*
 * A name as the tokenizer read it (an identifier token's value): the text and the place it was
 * written. The parser's reductions take the name from Value and the place from GetLocation
 * (G1OReIexya and GetPosition are the same place under the names other reductions use).
 * HashState keeps these in its Rules array.
 */
namespace Hashing
{
    public class ArgumentSpec
    {
        public readonly string Value;
        private readonly Context.SourceLocation location;

        public ArgumentSpec(string value, Context.SourceLocation location)
        {
            Value = value;
            this.location = location;
        }

        public Context.SourceLocation GetLocation()
        {
            return location;
        }

        public Context.SourceLocation G1OReIexya()
        {
            return location;
        }

        public Context.SourceLocation GetPosition()
        {
            return location;
        }
    }
}
