/*
 * Hands ArgumentLexer the located tokens (Hashing.ArgumentSpec) it gives the parser as values,
 * reusing those of the session's array (HashState.Rules) in turn and making new ones past its end.
 */
using Context;
using Hashing;

namespace ArgumentLexing
{
    internal class ParseMode
    {
        private readonly ArgumentSpec[] entries;
        private int next;

        public ParseMode(ArgumentSpec[] entries)
        {
            this.entries = entries ?? new ArgumentSpec[0];
        }

        public ArgumentSpec Create(string value, SourceLocation location)
        {
            ArgumentSpec entry;
            if (next >= entries.Length)
            {
                entry = new ArgumentSpec();
            }
            else
            {
                entry = entries[next];
                if (entry == null)
                {
                    entry = new ArgumentSpec();
                    entries[next] = entry;
                }
                next++;
            }
            entry.Set(value, location);
            return entry;
        }
    }
}
