/*
 * The part of ArgumentLexer that the other files call but do not hold: the constructor, the token
 * scanner ReadTrackedChar (names and keywords, numbers with their suffixes, strings and characters
 * with their escapes, interpolated strings, comments and operators, each token's value), the
 * preprocessing directives
 * (#if, #elif, #else, #endif, #region, #endregion, #define, #undef, #error, #warning, #pragma,
 * #line), the documentation comment buffer, keyword and directive lookup, and the names the parser
 * (Scripting.Runtime.StackMachine) reads the lexer through. Token codes are the parser's.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Context;
using DocumentTree;
using Hashing;
using BufferedReaders;
using ItemRegistry;
using Sinks;
using TokenSources;

namespace ArgumentLexing
{
    internal partial class ArgumentLexer : LexerBase
    {
        private const int TokenEof = 257;
        private const int TokenError = 259;
        private const int TokenAdd = 263;
        private const int TokenFalse = 286;
        private const int TokenRemove = 316;
        private const int TokenTrue = 328;
        private const int TokenWhere = 340;
        private const int TokenArrow = 344;
        private const int TokenFirstQuery = 345;
        private const int TokenLastQuery = 357;
        private const int TokenInterrNullable = 358;
        private const int TokenInterrOperator = 365;
        private const int TokenInterpolatedString = 367;
        private const int TokenInterpolatedStringEnd = 368;
        private const int TokenGet = 370;
        private const int TokenSet = 371;
        private const int TokenOpenBrace = 373;
        private const int TokenCloseBrace = 374;
        private const int TokenOpenBracket = 375;
        private const int TokenCloseBracket = 376;
        private const int TokenOpenParens = 377;
        private const int TokenCloseParens = 378;
        private const int TokenDot = 379;
        private const int TokenComma = 380;
        private const int TokenColon = 381;
        private const int TokenSemicolon = 382;
        private const int TokenTilde = 383;
        private const int TokenPlus = 384;
        private const int TokenMinus = 385;
        private const int TokenBang = 386;
        private const int TokenAssign = 387;
        private const int TokenLessThan = 388;
        private const int TokenGreaterThan = 389;
        private const int TokenBitwiseAnd = 390;
        private const int TokenBitwiseOr = 391;
        private const int TokenStar = 392;
        private const int TokenPercent = 393;
        private const int TokenDiv = 394;
        private const int TokenCarret = 395;
        private const int TokenInterr = 396;
        private const int TokenDoubleColon = 397;
        private const int TokenIncrement = 398;
        private const int TokenDecrement = 399;
        private const int TokenShiftLeft = 400;
        private const int TokenShiftRight = 401;
        private const int TokenLessEqual = 402;
        private const int TokenGreaterEqual = 403;
        private const int TokenEqual = 404;
        private const int TokenNotEqual = 405;
        private const int TokenAnd = 406;
        private const int TokenOr = 407;
        private const int TokenMultAssign = 408;
        private const int TokenDivAssign = 409;
        private const int TokenModAssign = 410;
        private const int TokenAddAssign = 411;
        private const int TokenSubAssign = 412;
        private const int TokenShiftLeftAssign = 413;
        private const int TokenShiftRightAssign = 414;
        private const int TokenAndAssign = 415;
        private const int TokenXorAssign = 416;
        private const int TokenOrAssign = 417;
        private const int TokenPointer = 418;
        private const int TokenCoalescing = 419;
        private const int TokenGenericsLessThan = 420;
        private const int TokenGenericsGreaterThan = 422;
        private const int TokenLiteral = 423;
        private const int TokenIdentifier = 424;
        private const int TokenGenericDimension = 427;
        private const int TokenFirstMarker = 433;

        // Bits of an indexStack entry: this branch is being read, the enclosing one is, an #else
        // has been met, the entry is a #region, a branch of this #if has been read.
        private const int Taking = 1;
        private const int ParentTaking = 2;
        private const int ElseSeen = 4;
        private const int RegionEntry = 8;
        private const int TakenBefore = 16;

        private const int MaxNameLength = 512;

        /// <summary>
        /// The names #define has defined in this file.
        /// </summary>
        private readonly HashSet<string> defines = new HashSet<string>();

        /// <summary>
        /// Set once the file has given a token; #define and #undef may only come before.
        /// </summary>
        private bool anyTokenSeen;

        // Flags and counters the parser's actions set.
        public int LBNGC6Rbkc;
        public int KReG6ujIP0;
        public bool rmMGxesa9I;
        public bool IjpG2xU129;
        public bool DdpGMpXj6G;
        public bool p1LGK6ukxe;
        public bool Xk7GtPHDNy;

        /// <summary>
        /// A lexer over one source: input gives its text, file is the source's unit, compiler the
        /// compilation (its core types type the literals), report takes the faults, and session
        /// holds the tables the lexers of one compilation share.
        /// </summary>
        public ArgumentLexer(BufferedStreamReader input, ResourceNode file, CompilationContexts.Binder compiler, DiagnosticSink report, HashState session)
        {
            reader = input;
            options = file;
            factory = compiler;
            errors = report;
            stringCache = session.Tables;
            buffer = session.KeyChars;
            digitBuffer = session.ValueChars;
            mode = new ParseMode();
            // Rows and columns count from 1; the column advances as each character is read.
            lineNumber = 1;
            position = 1;
            kind = -1;
            tempChars = new char[64];
            textBuilder = new System.Text.StringBuilder();
            stateStack = new Stack<SavedState>(2);
            // Documentation comments are gathered only when the settings name a documentation file.
            strict = factory.GetCompilerSettings().DocumentationFile != null;
        }

        // LexerBase: the parser reads tokens through these.
        public bool HasMoreInput()
        {
            return HasPendingChars();
        }

        public int NextToken()
        {
            return ReadRecordedChar();
        }

        /// <summary>
        /// The place the lexer has reached: the source's file, the row (as #line numbers it) and
        /// the column of the character read last.
        /// </summary>
        public SourceLocation GetLocation()
        {
            return new SourceLocation(options.GetFileName(), position, columnStart);
        }

        public SourceLocation wKcTofT3h4()
        {
            return GetLocation();
        }

        public SourceLocation CurrentLocation()
        {
            return GetLocation();
        }

        public SourceLocation CurrentPosition()
        {
            return GetLocation();
        }

        public SourceLocation GetCurrentText()
        {
            return GetLocation();
        }

        public SourceLocation Peek()
        {
            return GetLocation();
        }

        public void BkYRos11o0(int ch)
        {
            UnreadChar(ch);
        }

        /// <summary>
        /// Switches the accessor names (get, set) on and off.
        /// </summary>
        public void tYoTihGSN1(bool value)
        {
            SetSkipping(value);
        }

        /// <summary>
        /// A documentation comment still pending where no declaration can take it is reported.
        /// </summary>
        private void ClearPending()
        {
            if (textBuilder.Length > 0)
            {
                errors.Warning(1587, 2, GetLocation(), string.Empty);
            }
        }

        public void iUQT0b66eJ()
        {
            ClearPending();
        }

        public void MarkLabel()
        {
            ClearPending();
        }

        private void ResetOutput()
        {
            textBuilder.Length = 0;
        }

        /// <summary>
        /// Gives the documentation comment gathered since the last call (null when there is none)
        /// and empties the buffer.
        /// </summary>
        public string TakeDocumentationComment()
        {
            if (textBuilder.Length == 0)
            {
                return null;
            }
            string text = textBuilder.ToString();
            ResetOutput();
            return text;
        }

        public string ReadBuffer()
        {
            return TakeDocumentationComment();
        }

        private static bool IsIdentifierStartChar(char a)
        {
            if ((a >= 'a' && a <= 'z') || (a >= 'A' && a <= 'Z') || a == '_')
            {
                return true;
            }
            return a >= 128 && IsIdentifierLetterCategory(a);
        }

        private static bool IsHexDigit(int c)
        {
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }

        private static bool IsNewLine(int c)
        {
            return c == '\n' || c == 0x2028 || c == 0x2029;
        }

        /// <summary>
        /// Reads the hex digits of an escape whose letter (x, u or U) is next: count digits, or for
        /// -1 one to four. A value past U+FFFF comes back as a surrogate pair, high surrogate as
        /// the result and low surrogate in surrogate.
        /// </summary>
        private int ReadHexDigits(int count, out int surrogate, out bool invalid)
        {
            int top = count != -1 ? count : 4;
            int total = 0;
            ReadLogicalChar();
            invalid = false;
            surrogate = 0;
            for (int i = 0; i < top; i++)
            {
                int c = PeekSourceChar();
                if (!IsHexDigit(c))
                {
                    // At least one digit must come; the fixed forms need all of theirs.
                    if (count != -1 || i == 0)
                    {
                        invalid = true;
                        return 0;
                    }
                    break;
                }
                ReadLogicalChar();
                total = total * 16 + (c <= '9' ? c - '0' : (c | 0x20) - 'a' + 10);
            }

            if (top == 8)
            {
                if (total > 0x10FFFF)
                {
                    invalid = true;
                    return 0;
                }
                if (total >= 0x10000)
                {
                    surrogate = (total - 0x10000) % 0x400 + 0xDC00;
                    total = (total - 0x10000) / 0x400 + 0xD800;
                }
            }
            return total;
        }

        /// <summary>
        /// Skips the rest of a // comment, line break included.
        /// </summary>
        private void SkipLineComment()
        {
            int c;
            while ((c = ReadLogicalChar()) != -1 && !IsNewLine(c))
            {
            }
            escaped = false;
        }

        /// <summary>
        /// One string per spelling: a name read again gives the string made the first time.
        /// </summary>
        private string InternString(char[] chars, int length)
        {
            Dictionary<char[], string> group = stringCache[length];
            string text;
            if (group == null)
            {
                group = new Dictionary<char[], string>(new PrefixComparer(length));
                stringCache[length] = group;
            }
            else if (group.TryGetValue(chars, out text))
            {
                return text;
            }
            char[] key = new char[length];
            Array.Copy(chars, key, length);
            text = new string(chars, 0, length);
            group.Add(key, text);
            return text;
        }

        /// <summary>
        /// Compares the first length characters of two arrays.
        /// </summary>
        private class PrefixComparer : IEqualityComparer<char[]>
        {
            private readonly int length;

            public PrefixComparer(int length)
            {
                this.length = length;
            }

            public bool Equals(char[] a, char[] b)
            {
                for (int i = 0; i < length; i++)
                {
                    if (a[i] != b[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            public int GetHashCode(char[] a)
            {
                int hash = length;
                for (int i = 0; i < length; i++)
                {
                    hash = hash * 31 + a[i];
                }
                return hash;
            }
        }

        private static T FindEntry<T>(DirectiveTable<T>[][] tables, char[] name, int length, T missing)
        {
            if (length >= tables.Length || tables[length] == null)
            {
                return missing;
            }
            int idx = name[0] - 95;
            if (idx < 0 || idx >= tables[length].Length)
            {
                return missing;
            }
            for (DirectiveTable<T> entry = tables[length][idx]; entry != null; entry = entry.Next)
            {
                int i = 1;
                while (i < length && entry.Name[i] == name[i])
                {
                    i++;
                }
                if (i == length)
                {
                    return entry.Value;
                }
            }
            return missing;
        }

        private DirectiveKind LookupDirective(char[] name, int length)
        {
            return length == 0 ? DirectiveKind.Invalid : FindEntry(DirectiveTables, name, length, DirectiveKind.Invalid);
        }

        /// <summary>
        /// The keyword code of a name, or -1. The names that are keywords only in some places
        /// (accessor, event accessor, constraint and query names) are names elsewhere.
        /// </summary>
        private int LookupKeyword(char[] name, int length)
        {
            int code = FindEntry(NumericTables, name, length, -1);
            switch (code)
            {
                case TokenGet:
                case TokenSet:
                    return skipping ? code : -1;
                case TokenAdd:
                case TokenRemove:
                    return inString ? code : -1;
                case TokenWhere:
                    return ready ? code : -1;
            }
            if (code >= TokenFirstQuery && code <= TokenLastQuery && !AtEnd)
            {
                return -1;
            }
            return code;
        }

        private Pipeline.Stages.PipelineStage Stage
        {
            get { return factory != null ? factory.GetCoreTypes() as Pipeline.Stages.PipelineStage : null; }
        }

        private void AppendChar(ref int length, int c)
        {
            if (length == tempChars.Length)
            {
                Array.Resize(ref tempChars, length * 2);
            }
            tempChars[length++] = (char)c;
        }

        /// <summary>
        /// Reads the next token and gives its code, its value left in parsedValue: a located
        /// token (Hashing.ArgumentSpec) for names, keywords and punctuation, a constant node for
        /// literals.
        /// </summary>
        private int ReadTrackedChar()
        {
            int c;
            while ((c = ReadLogicalChar()) != -1)
            {
                switch (c)
                {
                    case ' ':
                    case '\t':
                    case '\f':
                    case '\v':
                    case 0xA0:
                    case 0xFEFF:
                        continue;
                    case '\n':
                    case 0x2028:
                    case 0x2029:
                        escaped = false;
                        continue;
                    case '#':
                        // A directive must be the first thing on its line.
                        if (escaped)
                        {
                            errors.Error(1040, GetLocation(), string.Empty);
                            return TokenError;
                        }
                        if (HandleDirective(true) || SkipDisabledLines())
                        {
                            escaped = false;
                            continue;
                        }
                        return EndOfInput();
                    case '/':
                    {
                        int next = PeekChar();
                        if (next == '/')
                        {
                            ReadLogicalChar();
                            ReadLineComment();
                            continue;
                        }
                        if (next == '*')
                        {
                            ReadLogicalChar();
                            SkipBlockComment();
                            continue;
                        }
                        break;
                    }
                }

                escaped = true;
                anyTokenSeen = true;
                SourceLocation at = GetLocation();

                if (IsIdentifierStartChar((char)c) || (c == '\\' && (PeekChar() == 'u' || PeekChar() == 'U')))
                {
                    return ReadName(c, at, false);
                }
                if (c >= '0' && c <= '9')
                {
                    return ReadNumber(c, at);
                }

                parsedValue = mode.Create(null, at);
                switch (c)
                {
                    case '"':
                        return ReadString(at);
                    case '\'':
                        return ReadCharLiteral(at);
                    case '@':
                    {
                        int next = PeekChar();
                        if (next == '"')
                        {
                            ReadLogicalChar();
                            return ReadVerbatimString(at);
                        }
                        if (IsIdentifierStartChar((char)next) || next == '\\')
                        {
                            return ReadName(ReadLogicalChar(), at, true);
                        }
                        errors.Error(1646, at, string.Empty);
                        return TokenError;
                    }
                    case '$':
                    {
                        if (Follows('"'))
                        {
                            return ReadInterpolatedString(false, at);
                        }
                        if (Follows('@'))
                        {
                            if (Follows('"'))
                            {
                                return ReadInterpolatedString(true, at);
                            }
                            errors.Error(1646, at, string.Empty);
                            return TokenError;
                        }
                        break;
                    }
                    case 0x100000:
                    case 0x100001:
                    case 0x100002:
                    case 0x100003:
                        // A marker put back before reading starts (UnreadChar, Mode) names what the
                        // text is: a statement, a compilation unit, using declarations, or a
                        // documentation cross-reference.
                        return c - 0x100000 + TokenFirstMarker;
                    case '{':
                        if (tokenStart > 0)
                        {
                            tokenLength++;
                        }
                        return TokenOpenBrace;
                    case '}':
                        if (tokenStart > 0)
                        {
                            // The } closing an interpolated string's hole takes its text up again.
                            if (tokenLength == 0)
                            {
                                tokenStart--;
                                return ReadInterpolatedString(flagStack.Pop(), at);
                            }
                            tokenLength--;
                        }
                        return TokenCloseBrace;
                    case '[':
                        return TokenOpenBracket;
                    case ']':
                        return TokenCloseBracket;
                    case '(':
                        return ReadOpenParens();
                    case ')':
                        return TokenCloseParens;
                    case ',':
                        return TokenComma;
                    case ';':
                        return TokenSemicolon;
                    case '~':
                        return TokenTilde;
                    case '.':
                    {
                        int next = PeekSourceChar();
                        if (next >= '0' && next <= '9')
                        {
                            return ReadNumber(c, at);
                        }
                        return TokenDot;
                    }
                    case ':':
                        return Follows(':') ? TokenDoubleColon : TokenColon;
                    case '?':
                    {
                        if (Follows('?'))
                        {
                            return TokenCoalescing;
                        }
                        if (nestingLevel > 0)
                        {
                            // In type arguments, T? is a nullable type.
                            return TokenInterrNullable;
                        }
                        int next = PeekSourceChar();
                        if (next == '.')
                        {
                            // ?. is a member access; ?.5 is ? then a number.
                            ReadLogicalChar();
                            next = PeekSourceChar();
                            if (next >= '0' && next <= '9')
                            {
                                UnreadChar('.');
                                return TokenInterr;
                            }
                            UnreadChar('.');
                            return TokenInterrOperator;
                        }
                        return TokenInterr;
                    }
                    case '+':
                        return Follows('+') ? TokenIncrement : Follows('=') ? TokenAddAssign : TokenPlus;
                    case '-':
                        return Follows('-') ? TokenDecrement : Follows('=') ? TokenSubAssign : Follows('>') ? TokenPointer : TokenMinus;
                    case '!':
                        return Follows('=') ? TokenNotEqual : TokenBang;
                    case '=':
                        return Follows('=') ? TokenEqual : Follows('>') ? TokenArrow : TokenAssign;
                    case '&':
                        return Follows('&') ? TokenAnd : Follows('=') ? TokenAndAssign : TokenBitwiseAnd;
                    case '|':
                        return Follows('|') ? TokenOr : Follows('=') ? TokenOrAssign : TokenBitwiseOr;
                    case '*':
                        return Follows('=') ? TokenMultAssign : TokenStar;
                    case '/':
                        return Follows('=') ? TokenDivAssign : TokenDiv;
                    case '%':
                        return Follows('=') ? TokenModAssign : TokenPercent;
                    case '^':
                        return Follows('=') ? TokenXorAssign : TokenCarret;
                    case '<':
                        return ReadLessThan();
                    case '>':
                        if (nestingLevel > 0)
                        {
                            nestingLevel--;
                            return TokenGenericsGreaterThan;
                        }
                        if (Follows('>'))
                        {
                            return Follows('=') ? TokenShiftRightAssign : TokenShiftRight;
                        }
                        return Follows('=') ? TokenGreaterEqual : TokenGreaterThan;
                }

                errors.Error(1056, at, "{0}", ((char)c).ToString());
                return TokenError;
            }
            return EndOfInput();
        }

        /// <summary>
        /// Takes the next character when it is ch.
        /// </summary>
        private bool Follows(int ch)
        {
            if (PeekChar() != ch)
            {
                return false;
            }
            ReadLogicalChar();
            return true;
        }

        private int EndOfInput()
        {
            if (indexStack != null && indexStack.Count > 0)
            {
                int open = indexStack.Pop();
                errors.Error((open & RegionEntry) != 0 ? 1038 : 1027, GetLocation(), string.Empty);
                indexStack.Clear();
            }
            parsedValue = mode.Create(null, GetLocation());
            return TokenEof;
        }

        /// <summary>
        /// ( opens a cast, a lambda's parameters, a deconstruction or a plain group. Inside a
        /// block, where all four can stand, the tokens after it are read ahead (ReadToken) and
        /// the reader goes back to where it was.
        /// </summary>
        private int ReadOpenParens()
        {
            if (Line == 0 || closed)
            {
                return TokenOpenParens;
            }
            switch (currentState)
            {
                case TokenIdentifier:
                case TokenGenericsGreaterThan:
                    return TokenOpenParens;
            }
            object value = parsedValue;
            closed = true;
            PushState();
            int code = ReadToken();
            RestoreState();
            closed = false;
            parsedValue = value;
            return code;
        }

        /// <summary>
        /// &lt; opens type arguments when the tokens after it read as a type list (MatchPattern,
        /// read ahead); an empty list such as &lt;,&gt; gives its dimension. Otherwise it is an
        /// operator.
        /// </summary>
        private int ReadLessThan()
        {
            if (nestingLevel > 0)
            {
                nestingLevel++;
                return TokenGenericsLessThan;
            }
            // Counted before reading ahead, so that the > closing the list reads as its closer.
            nestingLevel = 1;
            object value = parsedValue;
            int dimension = 0;
            PushState();
            bool generic = MatchPattern(ref dimension);
            if (generic && dimension > 0)
            {
                DiscardState();
                parsedValue = dimension;
                return TokenGenericDimension;
            }
            RestoreState();
            parsedValue = value;
            if (generic)
            {
                return TokenGenericsLessThan;
            }
            nestingLevel = 0;
            if (Follows('<'))
            {
                return Follows('=') ? TokenShiftLeftAssign : TokenShiftLeft;
            }
            return Follows('=') ? TokenLessEqual : TokenLessThan;
        }

        /// <summary>
        /// A name or keyword whose first character is c (or the backslash of a \u escape); a
        /// name written after @ (quoted) is never a keyword.
        /// </summary>
        private int ReadName(int c, SourceLocation at, bool quoted)
        {
            int length = 0;
            while (true)
            {
                if (c == '\\')
                {
                    int letter = PeekChar();
                    if (letter != 'u' && letter != 'U')
                    {
                        break;
                    }
                    int surrogate;
                    c = ReadHexEscape(letter, out surrogate);
                    if (length < MaxNameLength)
                    {
                        buffer[length] = (char)c;
                    }
                    length++;
                    if (surrogate != 0)
                    {
                        c = surrogate;
                    }
                    else
                    {
                        c = PeekChar();
                        if (c == '\\' || (c != -1 && IsIdentifierChar((char)c)))
                        {
                            ReadLogicalChar();
                            continue;
                        }
                        break;
                    }
                }
                if (length < MaxNameLength)
                {
                    buffer[length] = (char)c;
                }
                length++;
                c = PeekChar();
                if (c == '\\' || (c != -1 && IsIdentifierChar((char)c)))
                {
                    ReadLogicalChar();
                    continue;
                }
                break;
            }

            if (length > MaxNameLength)
            {
                errors.Error(645, at, string.Empty);
                length = MaxNameLength;
            }

            if (!quoted)
            {
                int keyword = LookupKeyword(buffer, length);
                if (keyword != -1)
                {
                    parsedValue = mode.Create(InternString(buffer, length), at);
                    return keyword;
                }
            }
            else
            {
                AddNode(at);
            }
            parsedValue = mode.Create(InternString(buffer, length), at);
            return TokenIdentifier;
        }

        /// <summary>
        /// A "..." string: escapes decoded through ReadEscape; a line break or the end of the
        /// input before the closing quote is reported, and the text read so far is the value.
        /// </summary>
        private int ReadString(SourceLocation at)
        {
            int length = 0;
            while (true)
            {
                int c = ReadLogicalChar();
                if (c == '"')
                {
                    break;
                }
                if (c == -1 || IsNewLine(c))
                {
                    errors.Error(1010, at, string.Empty);
                    escaped = false;
                    break;
                }
                if (c == '\\')
                {
                    int surrogate;
                    c = ReadEscape(c, out surrogate);
                    if (surrogate != 0)
                    {
                        AppendChar(ref length, c);
                        c = surrogate;
                    }
                }
                AppendChar(ref length, c);
            }
            parsedValue = new Literals.String.StringLiteral(Stage, new string(tempChars, 0, length), at);
            return TokenLiteral;
        }

        /// <summary>
        /// The text of an interpolated string ($"..." or $@"...") up to its next hole (code 367,
        /// the expression's tokens follow, and the } closing the hole reads on from there) or to
        /// its end (code 368). {{ and }} stand for braces; the value is the text read.
        /// </summary>
        private int ReadInterpolatedString(bool verbatim, SourceLocation at)
        {
            int length = 0;
            int code = TokenInterpolatedStringEnd;
            while (true)
            {
                int c = ReadLogicalChar();
                if (c == '"')
                {
                    if (!verbatim || !Follows('"'))
                    {
                        break;
                    }
                }
                else if (c == '{')
                {
                    if (!Follows('{'))
                    {
                        if (flagStack == null)
                        {
                            flagStack = new Stack<bool>();
                        }
                        flagStack.Push(verbatim);
                        tokenStart++;
                        tokenLength = 0;
                        code = TokenInterpolatedString;
                        break;
                    }
                }
                else if (c == '}')
                {
                    if (!Follows('}'))
                    {
                        errors.Error(8086, GetLocation(), string.Empty);
                    }
                }
                else if (c == -1 || (!verbatim && IsNewLine(c)))
                {
                    errors.Error(verbatim ? 1039 : 1010, at, string.Empty);
                    break;
                }
                else if (c == '\\' && !verbatim)
                {
                    int surrogate;
                    c = ReadEscape(c, out surrogate);
                    if (surrogate != 0)
                    {
                        AppendChar(ref length, c);
                        c = surrogate;
                    }
                }
                AppendChar(ref length, c);
            }
            parsedValue = new Literals.String.StringLiteral(Stage, new string(tempChars, 0, length), at);
            return code;
        }

        /// <summary>
        /// An @"..." string: no escapes, "" stands for one quote, line breaks are part of it.
        /// </summary>
        private int ReadVerbatimString(SourceLocation at)
        {
            int length = 0;
            while (true)
            {
                int c = ReadLogicalChar();
                if (c == '"')
                {
                    if (!Follows('"'))
                    {
                        break;
                    }
                }
                else if (c == -1)
                {
                    errors.Error(1039, at, string.Empty);
                    break;
                }
                AppendChar(ref length, c);
            }
            parsedValue = new Literals.String.StringLiteral(Stage, new string(tempChars, 0, length), at);
            return TokenLiteral;
        }

        /// <summary>
        /// A '...' character: exactly one character or escape.
        /// </summary>
        private int ReadCharLiteral(SourceLocation at)
        {
            int c = ReadLogicalChar();
            if (c == '\'')
            {
                errors.Error(1011, at, string.Empty);
                parsedValue = new Literals.CharLiteralNode(Stage, '\0', at);
                return TokenLiteral;
            }
            if (c == -1 || IsNewLine(c))
            {
                errors.Error(1010, at, string.Empty);
                parsedValue = new Literals.CharLiteralNode(Stage, '\0', at);
                return TokenLiteral;
            }
            int surrogate = 0;
            if (c == '\\')
            {
                c = ReadEscape(c, out surrogate);
            }
            parsedValue = new Literals.CharLiteralNode(Stage, (char)c, at);
            int next = ReadLogicalChar();
            if (next != '\'' || surrogate != 0)
            {
                errors.Error(1012, at, string.Empty);
                // The rest of the literal, up to its quote or the line's end, is passed over.
                while (next != '\'' && next != -1 && !IsNewLine(next))
                {
                    next = ReadLogicalChar();
                }
            }
            return TokenLiteral;
        }

        private void AppendDigit(int c)
        {
            if (charCount == MaxNameLength)
            {
                errors.Error(1021, GetLocation(), string.Empty);
                charCount = 0;
            }
            digitBuffer[charCount++] = (char)c;
        }

        /// <summary>
        /// Takes digits (and _ separators between them) while they come; false when none came.
        /// </summary>
        private bool ReadDigits(int radix)
        {
            bool any = false;
            while (true)
            {
                int c = PeekSourceChar();
                bool digit = radix == 16 ? IsHexDigit(c) : radix == 2 ? (c == '0' || c == '1') : (c >= '0' && c <= '9');
                if (digit)
                {
                    AppendDigit(c);
                    any = true;
                }
                else if (c != '_')
                {
                    return any;
                }
                ReadLogicalChar();
            }
        }

        /// <summary>
        /// A number whose first character c (a digit, or the dot of .5) has been read: 0x hex and
        /// 0b binary integers, decimal integers, and reals with a fraction or an exponent. The
        /// suffix gives the type: U, L, UL for integers, F, D, M for reals (an integer with F, D
        /// or M is a real). An unsuffixed integer is the first of int, uint, long, ulong its
        /// value fits.
        /// </summary>
        private int ReadNumber(int c, SourceLocation at)
        {
            charCount = 0;
            bool real = false;
            if (c == '0' && (PeekSourceChar() == 'x' || PeekSourceChar() == 'X' || PeekSourceChar() == 'b' || PeekSourceChar() == 'B'))
            {
                int radix = (ReadLogicalChar() | 0x20) == 'x' ? 16 : 2;
                if (!ReadDigits(radix))
                {
                    errors.Error(1013, at, string.Empty);
                }
                return ReadIntegerSuffix(at, radix);
            }

            if (c == '.')
            {
                AppendDigit('0');
                AppendDigit('.');
                ReadDigits(10);
                real = true;
            }
            else
            {
                AppendDigit(c);
                ReadDigits(10);
                if (PeekSourceChar() == '.')
                {
                    // 1.5 is a real; in 1.ToString() the dot is member access.
                    ReadLogicalChar();
                    int next = PeekSourceChar();
                    if (next >= '0' && next <= '9')
                    {
                        AppendDigit('.');
                        ReadDigits(10);
                        real = true;
                    }
                    else
                    {
                        UnreadChar('.');
                        return ReadIntegerSuffix(at, 10);
                    }
                }
            }

            int e = PeekSourceChar();
            if (e == 'e' || e == 'E')
            {
                ReadLogicalChar();
                AppendDigit('e');
                int sign = PeekSourceChar();
                if (sign == '+' || sign == '-')
                {
                    ReadLogicalChar();
                    AppendDigit(sign);
                }
                if (!ReadDigits(10))
                {
                    errors.Error(1013, at, string.Empty);
                    AppendDigit('0');
                }
                real = true;
            }

            int suffix = PeekSourceChar() | 0x20;
            if (suffix == 'f' || suffix == 'd' || suffix == 'm')
            {
                ReadLogicalChar();
                return ReadReal(at, suffix);
            }
            if (real)
            {
                return ReadReal(at, 'd');
            }
            return ReadIntegerSuffix(at, 10);
        }

        private int ReadReal(SourceLocation at, int suffix)
        {
            string text = new string(digitBuffer, 0, charCount);
            Pipeline.Stages.PipelineStage stage = Stage;
            switch (suffix)
            {
                case 'f':
                {
                    float value;
                    if (!float.TryParse(text, NumberParseStyles, InvariantFormat, out value) || float.IsInfinity(value))
                    {
                        errors.Error(594, at, "{0}", text);
                        value = 0;
                    }
                    parsedValue = new Literals.Single.FloatLiteral(stage, value, at);
                    break;
                }
                case 'm':
                {
                    decimal value;
                    if (!decimal.TryParse(text, NumberParseStyles, InvariantFormat, out value))
                    {
                        errors.Error(594, at, "{0}", text);
                        value = 0;
                    }
                    parsedValue = new Literals.Decimal.DecimalLiteral(stage, value, at);
                    break;
                }
                default:
                {
                    double value;
                    if (!double.TryParse(text, NumberParseStyles, InvariantFormat, out value) || double.IsInfinity(value))
                    {
                        errors.Error(594, at, "{0}", text);
                        value = 0;
                    }
                    parsedValue = new Literals.Double.DoubleLiteral(stage, value, at);
                    break;
                }
            }
            return TokenLiteral;
        }

        /// <summary>
        /// The value of the digits gathered, in radix, then the U, L, UL (in either order and
        /// case) suffix; a value past ulong is reported (1021) and read as 0.
        /// </summary>
        private int ReadIntegerSuffix(SourceLocation at, int radix)
        {
            ulong value = 0;
            bool overflow = false;
            for (int i = 0; i < charCount; i++)
            {
                int c = digitBuffer[i];
                int digit = c <= '9' ? c - '0' : (c | 0x20) - 'a' + 10;
                if (value > (ulong.MaxValue - (ulong)digit) / (ulong)radix)
                {
                    overflow = true;
                }
                value = value * (ulong)radix + (ulong)digit;
            }
            if (overflow)
            {
                errors.Error(1021, at, string.Empty);
                value = 0;
            }

            bool unsigned = false;
            bool isLong = false;
            while (true)
            {
                int s = PeekSourceChar();
                if ((s == 'u' || s == 'U') && !unsigned)
                {
                    unsigned = true;
                }
                else if ((s == 'l' || s == 'L') && !isLong)
                {
                    if (s == 'l')
                    {
                        // A lower-case l reads like the digit 1.
                        errors.Warning(78, 4, at, string.Empty);
                    }
                    isLong = true;
                }
                else
                {
                    break;
                }
                ReadLogicalChar();
            }

            Pipeline.Stages.PipelineStage stage = Stage;
            if (!unsigned && !isLong && value <= int.MaxValue)
            {
                parsedValue = new IntLiteralNodes.IntLiteralNode(stage, (int)value, at);
            }
            else if (!isLong && value <= uint.MaxValue)
            {
                parsedValue = new Literals.UInt32.UIntLiteral(stage, (uint)value, at);
            }
            else if (!unsigned && value <= long.MaxValue)
            {
                parsedValue = new Literals.Int64.LongLiteral(stage, (long)value, at);
            }
            else
            {
                parsedValue = new Literals.UInt64.ULongLiteral(stage, value, at);
            }
            return TokenLiteral;
        }

        /// <summary>
        /// The rest of a // comment. With documentation on (strict), a /// line is gathered
        /// where a declaration may still take it, and reported where none can.
        /// </summary>
        private void ReadLineComment()
        {
            if (!strict || PeekChar() != '/')
            {
                SkipLineComment();
                return;
            }
            ReadLogicalChar();
            if (PeekChar() == '/')
            {
                SkipLineComment();
                return;
            }
            if (scope == WriteMode.NotAllowed)
            {
                errors.Warning(1587, 2, GetLocation(), string.Empty);
                scope = WriteMode.Error;
            }
            int c;
            while ((c = ReadLogicalChar()) != -1 && !IsNewLine(c))
            {
                if (scope == WriteMode.None)
                {
                    textBuilder.Append((char)c);
                }
            }
            if (scope == WriteMode.None)
            {
                textBuilder.Append('\n');
            }
            escaped = false;
        }

        private void SkipBlockComment()
        {
            SourceLocation at = GetLocation();
            int c;
            while ((c = ReadLogicalChar()) != -1)
            {
                if (c == '*' && PeekChar() == '/')
                {
                    ReadLogicalChar();
                    return;
                }
            }
            errors.Error(1035, at, string.Empty);
        }

        /// <summary>
        /// Reads lines that a false condition leaves out, up to the directive that takes reading
        /// up again; false at the end of the input.
        /// </summary>
        private bool SkipDisabledLines()
        {
            bool lineStart = true;
            int c;
            while ((c = ReadLogicalChar()) != -1)
            {
                if (IsNewLine(c))
                {
                    lineStart = true;
                    continue;
                }
                if (!lineStart || c == ' ' || c == '\t' || c == '\f' || c == '\v')
                {
                    continue;
                }
                lineStart = false;
                if (c == '#' && HandleDirective(false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One directive, its # read; taking tells whether the lines around it are being read.
        /// Gives whether the lines after it are.
        /// </summary>
        private bool HandleDirective(bool taking)
        {
            SourceLocation at = GetLocation();
            int line = lineNumber;
            string arg;
            DirectiveKind directive = ReadNextToken(out arg);
            escaped = false;
            bool region = false;
            int top;
            switch (directive)
            {
                case DirectiveKind.Region:
                    region = true;
                    goto case DirectiveKind.If;
                case DirectiveKind.If:
                    if (indexStack == null)
                    {
                        indexStack = new Stack<int>(2);
                    }
                    top = region ? RegionEntry : 0;
                    if (indexStack.Count == 0 || (indexStack.Peek() & Taking) != 0)
                    {
                        top |= ParentTaking;
                    }
                    if (taking && (region || Evaluate(arg, at)))
                    {
                        indexStack.Push(top | Taking | TakenBefore);
                        return true;
                    }
                    indexStack.Push(top);
                    return false;
                case DirectiveKind.Endregion:
                case DirectiveKind.Endif:
                    if (indexStack == null || indexStack.Count == 0)
                    {
                        errors.Error(1028, at, string.Empty);
                        return true;
                    }
                    top = indexStack.Pop();
                    if (((top & RegionEntry) != 0) != (directive == DirectiveKind.Endregion))
                    {
                        errors.Error(directive == DirectiveKind.Endif ? 1038 : 1027, at, string.Empty);
                    }
                    else if (directive == DirectiveKind.Endif && arg.Length != 0)
                    {
                        errors.Error(1025, at, string.Empty);
                    }
                    return indexStack.Count == 0 || (indexStack.Peek() & Taking) != 0;
                case DirectiveKind.Elif:
                case DirectiveKind.Else:
                    if (indexStack == null || indexStack.Count == 0)
                    {
                        errors.Error(1028, at, string.Empty);
                        return true;
                    }
                    top = indexStack.Peek();
                    if ((top & RegionEntry) != 0)
                    {
                        errors.Error(1038, at, string.Empty);
                        return true;
                    }
                    if ((top & ElseSeen) != 0)
                    {
                        errors.Error(1028, at, string.Empty);
                        return false;
                    }
                    indexStack.Pop();
                    if (directive == DirectiveKind.Else)
                    {
                        top |= ElseSeen;
                        if (arg.Length != 0)
                        {
                            errors.Error(1025, at, string.Empty);
                        }
                    }
                    // A branch is read when the enclosing lines are and no branch before it was.
                    if ((top & ParentTaking) != 0 && (top & TakenBefore) == 0 && (directive == DirectiveKind.Else || Evaluate(arg, at)))
                    {
                        indexStack.Push(top | Taking | TakenBefore);
                        return true;
                    }
                    indexStack.Push(top & ~Taking);
                    return false;
            }

            if (!taking)
            {
                return false;
            }

            switch (directive)
            {
                case DirectiveKind.Define:
                case DirectiveKind.Undef:
                    if (anyTokenSeen)
                    {
                        errors.Error(1032, at, string.Empty);
                    }
                    else if (!IsValidIdentifier(arg) || LookupKeyword(arg.ToCharArray(), arg.Length) == TokenTrue || LookupKeyword(arg.ToCharArray(), arg.Length) == TokenFalse)
                    {
                        errors.Error(1001, at, "{0}", arg);
                    }
                    else if (directive == DirectiveKind.Define)
                    {
                        defines.Add(arg);
                    }
                    else
                    {
                        defines.Remove(arg);
                    }
                    return true;
                case DirectiveKind.Error:
                    errors.Error(1029, at, "{0}", arg);
                    return true;
                case DirectiveKind.Warning:
                    errors.Warning(1030, 1, at, "{0}", arg);
                    return true;
                case DirectiveKind.Pragma:
                    ReadPragma(at, line);
                    return true;
                case DirectiveKind.Line:
                    ReadLineDirective(at, line);
                    return true;
            }
            errors.Error(1024, at, string.Empty);
            return true;
        }

        /// <summary>
        /// The rest of a line, from ch on, as text (the line break is taken and not kept).
        /// </summary>
        private string ReadRestOfLine(int ch)
        {
            int length = 0;
            while (ch != -1 && !IsNewLine(ch))
            {
                AppendChar(ref length, ch);
                ch = ReadLogicalChar();
            }
            return new string(tempChars, 0, length).Trim(WhitespaceChars);
        }

        private static bool SameWord(char[] word, char[] text, int length)
        {
            if (word.Length != length)
            {
                return false;
            }
            for (int i = 0; i < length; i++)
            {
                if (word[i] != text[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// #pragma warning disable|restore [codes] and #pragma checksum are taken; any other
        /// pragma is reported (1633) and passed over.
        /// </summary>
        private void ReadPragma(SourceLocation at, int line)
        {
            if (lineNumber != line)
            {
                // The line ended right after the directive word.
                errors.Warning(1633, 1, at, string.Empty);
                return;
            }
            int ch;
            int length = ScanBufferedToken(out ch);
            if (SameWord(SeparatorChars, buffer, length))
            {
                if (IsNewLine(ch) || ch == -1)
                {
                    errors.Warning(1634, 1, at, string.Empty);
                    return;
                }
                length = ScanBufferedToken(out ch);
                if (!SameWord(TrimChars, buffer, length) && !SameWord(OperatorChars, buffer, length))
                {
                    errors.Warning(1634, 1, at, string.Empty);
                }
            }
            else if (!SameWord(PunctuationChars, buffer, length))
            {
                errors.Warning(1633, 1, at, string.Empty);
            }
            ReadRestOfLine(IsNewLine(ch) ? -1 : ch);
        }

        /// <summary>
        /// #line n ["file"] numbers the next line n (the file name is not taken); #line default goes back to the real
        /// numbering; #line hidden is taken as it is.
        /// </summary>
        private void ReadLineDirective(SourceLocation at, int line)
        {
            string text = lineNumber != line ? string.Empty : ReadRestOfLine(ReadLogicalChar());
            if (text.Length > 0 && text[0] >= '0' && text[0] <= '9')
            {
                int end = 0;
                while (end < text.Length && text[end] >= '0' && text[end] <= '9')
                {
                    end++;
                }
                int number;
                if (int.TryParse(text.Substring(0, end), NumberStyles.None, InvariantFormat, out number) && number > 0)
                {
                    // The directive's line break has been read: the next row is number.
                    position = number;
                    return;
                }
            }
            else if (SameWord(SpecialChars, text.ToCharArray(), text.Length))
            {
                position = lineNumber;
                return;
            }
            else if (SameWord(DelimiterChars, text.ToCharArray(), text.Length))
            {
                currentKind = at;
                return;
            }
            errors.Error(1576, at, "{0}", text);
        }

        /// <summary>
        /// The condition of #if or #elif: names (true when defined, and the true and false
        /// keywords), !, ==, !=, &amp;&amp;, || and parentheses. A malformed one is reported (1517)
        /// and is false.
        /// </summary>
        private bool Evaluate(string text, SourceLocation at)
        {
            int index = 0;
            bool ok = true;
            bool value = EvaluateOr(text, ref index, ref ok);
            SkipBlanks(text, ref index);
            if (!ok || index != text.Length)
            {
                errors.Error(1517, at, "{0}", text);
                return false;
            }
            return value;
        }

        private static void SkipBlanks(string text, ref int index)
        {
            while (index < text.Length && (text[index] == ' ' || text[index] == '\t'))
            {
                index++;
            }
        }

        private static bool TakeOperator(string text, ref int index, string op)
        {
            SkipBlanks(text, ref index);
            if (string.CompareOrdinal(text, index, op, 0, op.Length) != 0)
            {
                return false;
            }
            // ! is not the first character of !=, and = alone is no operator.
            if (op == "!" && index + 1 < text.Length && text[index + 1] == '=')
            {
                return false;
            }
            index += op.Length;
            return true;
        }

        private bool EvaluateOr(string text, ref int index, ref bool ok)
        {
            bool value = EvaluateAnd(text, ref index, ref ok);
            while (ok && TakeOperator(text, ref index, "||"))
            {
                value |= EvaluateAnd(text, ref index, ref ok);
            }
            return value;
        }

        private bool EvaluateAnd(string text, ref int index, ref bool ok)
        {
            bool value = EvaluateEquality(text, ref index, ref ok);
            while (ok && TakeOperator(text, ref index, "&&"))
            {
                value &= EvaluateEquality(text, ref index, ref ok);
            }
            return value;
        }

        private bool EvaluateEquality(string text, ref int index, ref bool ok)
        {
            bool value = EvaluateUnary(text, ref index, ref ok);
            while (ok)
            {
                if (TakeOperator(text, ref index, "=="))
                {
                    value = value == EvaluateUnary(text, ref index, ref ok);
                }
                else if (TakeOperator(text, ref index, "!="))
                {
                    value = value != EvaluateUnary(text, ref index, ref ok);
                }
                else
                {
                    break;
                }
            }
            return value;
        }

        private bool EvaluateUnary(string text, ref int index, ref bool ok)
        {
            if (TakeOperator(text, ref index, "!"))
            {
                return !EvaluateUnary(text, ref index, ref ok);
            }
            if (TakeOperator(text, ref index, "("))
            {
                bool value = EvaluateOr(text, ref index, ref ok);
                if (!TakeOperator(text, ref index, ")"))
                {
                    ok = false;
                }
                return value;
            }
            SkipBlanks(text, ref index);
            int start = index;
            while (index < text.Length && IsIdentifierChar(text[index]))
            {
                index++;
            }
            if (index == start || !IsIdentifierStartChar(text[start]))
            {
                ok = false;
                return false;
            }
            string name = text.Substring(start, index - start);
            int keyword = FindEntry(NumericTables, name.ToCharArray(), name.Length, -1);
            if (keyword == TokenTrue)
            {
                return true;
            }
            if (keyword == TokenFalse)
            {
                return false;
            }
            return defines.Contains(name);
        }
    }
}
