/*
 * A name as the parser read it, with the place it was read: Value holds the text and
 * Location where it stands. Emitters and merge steps use the text as a lookup key and the
 * location for diagnostics.
 */
namespace LocatedNames
{
    public class SourceSpan
    {
        public readonly string Value;
        public readonly Context.SourceLocation Location;

        public SourceSpan(string value, Context.SourceLocation location)
        {
            Value = value;
            Location = location;
        }

        public override string ToString()
        {
            return Value;
        }

        public string Name
        {
            get { return Value; }
        }
    }
}
