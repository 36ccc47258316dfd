/*
 * One entry of ArgumentLexer's keyword and directive tables: a name, the value it stands for
 * (a token code or a DirectiveKind), and the next entry whose name has the same length and first
 * character.
 */
namespace ArgumentLexing
{
    internal class DirectiveTable<T>
    {
        public readonly char[] Name;
        public readonly T Value;
        public DirectiveTable<T> Next;

        public DirectiveTable(string name, T value)
        {
            Name = name.ToCharArray();
            Value = value;
        }
    }
}
