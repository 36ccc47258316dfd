/*
 * The preprocessing directives ArgumentLexer knows, with two flag bits: RequiresArgument marks
 * those whose argument is a name or an expression (unicode escapes are decoded in it), and
 * CustomArgumentsParsing those that read their own arguments (the rest of the line is left unread).
 * Invalid (0) is what an unknown directive word gives.
 */
using System;

namespace ArgumentLexing
{
    [Flags]
    internal enum DirectiveKind
    {
        Invalid = 0,
        Region = 1,
        Endregion = 2,
        If = 3 | RequiresArgument,
        Endif = 4,
        Elif = 5 | RequiresArgument,
        Else = 6,
        Define = 7 | RequiresArgument,
        Undef = 8 | RequiresArgument,
        Error = 9,
        Warning = 10,
        Pragma = 11 | CustomArgumentsParsing,
        Line = 12 | CustomArgumentsParsing,

        CustomArgumentsParsing = 1 << 10,
        RequiresArgument = 1 << 11
    }
}
