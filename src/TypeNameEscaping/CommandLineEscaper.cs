/*
 * Returns the input with each of & * + , [ \ ] preceded by an escape prefix taken from a string
 * table; null stays null.
 */
using System.Text;

namespace TypeNameEscaping
{
    internal struct CommandLineEscaper
    {
        internal static string EscapeArgument(string a)
        {
            if (a == null)
            {
                return null;
            }
            // The builder is created only at the first special character, so input needing no
            // escaping is returned as the same instance.
            StringBuilder stringBuilder = null;
            for (int num = 0; num < a.Length; num++)
            {
                char c = a[num];
                switch (c)
                {
                case '&':
                case '*':
                case '+':
                case ',':
                case '[':
                case '\\':
                case ']':
                    if (stringBuilder == null)
                    {
                        // Seeds the builder with the untouched text before num; for "a,b" it
                        // starts as "a", with capacity for a few escapes.
                        stringBuilder = new StringBuilder(a, 0, num, a.Length + 3);
                    }
                    stringBuilder.Append(Messages.StringTable.XXj41KveaYT(1618)).Append(c);
                    break;
                default:
                    if (stringBuilder != null)
                    {
                        stringBuilder.Append(c);
                    }
                    break;
                }
            }
            if (stringBuilder == null)
            {
                return a;
            }
            return stringBuilder.ToString();
        }
    }
}
