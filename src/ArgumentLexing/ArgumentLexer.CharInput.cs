/*
 * Lexes one console directive line: ReadNextToken gets the lowercase directive word from
 * ScanBufferedToken, looks up its flags, then collects the rest of the line up to a line break,
 * end of input or a // comment, and returns it trimmed. All reading goes through ReadLogicalChar
 * and PeekChar. These share the one pushback slot, kind, with UnreadChar, so an unread after a
 * peek throws. ReadLogicalChar turns CR, CRLF, LF, U+2028 and U+2029 into line breaks and keeps
 * lineNumber, position and columnStart in step.
 */
using System;
using Configuration;
using TokenSources;

namespace ArgumentLexing
{
    internal partial class ArgumentLexer : LexerBase
    {
        /// <summary>
        /// Reads the directive word and the rest of the line as its argument.
        /// </summary>
        /// <param name="text">The argument text, trimmed.</param>
        /// <returns>Flags describing the directive that was read.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DirectiveKind ReadNextToken(out string text)
        {
            // ch carries the first character after the directive word out of ScanBufferedToken, so
            // the argument scan starts there without reading it again.
            int ch;
            escaped = false;
            text = "";
            DirectiveKind directive = LookupDirective(buffer, ScanBufferedToken(out ch));
            // Directives flagged CustomArgumentsParsing return at once with empty text, and the
            // rest of the line stays unread.
            if ((directive & DirectiveKind.CustomArgumentsParsing) != 0)
            {
                return directive;
            }

            while (ch == ' ' || ch == '\t')
            {
                ch = ReadLogicalChar();
            }

            // unicodeEscapes is 0 or 2048, taken from the directive's flag bit. With 0, the first
            // backslash sets it to -1, so every backslash stays literal. With 2048 it becomes 1
            // and stays non-negative, so each backslash followed by u or U is decoded.
            int unicodeEscapes = (int)directive & 2048;
            int length = 0;
            // The argument stops at end of input (-1), a line feed (CR and CRLF have already
            // become one), U+2028 or U+2029, and the terminator is not stored.
            while (ch != -1 && ch != '\n' && ch != 0x2028 && ch != 0x2029)
            {
                if (ch == '\\' && unicodeEscapes >= 0)
                {
                    if (unicodeEscapes == 0)
                    {
                        unicodeEscapes = -1;
                    }
                    else
                    {
                        unicodeEscapes = 1;
                        int next = PeekChar();
                        if (next == 'U' || next == 'u')
                        {
                            int surrogate;
                            ch = ReadHexEscape(next, out surrogate);
                            // If the decode yields a surrogate, the decoded char is stored only
                            // when IsIdentifierChar accepts it. The surrogate then takes its place
                            // in ch and goes through the shared append below.
                            if (surrogate != 0)
                            {
                                if (IsIdentifierChar((char)ch))
                                {
                                    // tempChars doubles when full: for example, 64 slots grow to
                                    // 128 on the 65th char.
                                    if (length == tempChars.Length)
                                    {
                                        Array.Resize(ref tempChars, length * 2);
                                    }
                                    tempChars[length++] = (char)ch;
                                }
                                ch = surrogate;
                            }
                        }
                    }
                }
                else if (ch == '/' && PeekChar() == '/')
                {
                    ReadLogicalChar();
                    SkipLineComment();
                    break;
                }

                if (length == tempChars.Length)
                {
                    Array.Resize(ref tempChars, length * 2);
                }
                tempChars[length++] = (char)ch;
                ch = ReadLogicalChar();
            }

            // An empty argument leaves text as "" and skips string creation.
            if (length == 0)
            {
                return directive;
            }

            // Arguments of up to 512 chars go through InternString, and longer ones are copied
            // into a new string.
            if (length <= 512)
            {
                text = InternString(tempChars, length);
            }
            else
            {
                text = new string(tempChars, 0, length);
            }
            // Trimming after the string is built removes blanks that came before a comment or the
            // line end.
            text = text.Trim(WhitespaceChars);
            return directive;
        }

        /// <summary>
        /// Decodes one escape whose backslash is ch, with the following char only peeked. Any ch
        /// other than a backslash comes back unchanged with surrogate 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ReadEscape(int ch, out int surrogate)
        {
            int next = PeekChar();
            surrogate = 0;
            if (ch != '\\')
            {
                return ch;
            }

            int result;
            bool unknown = false;
            // Simple escapes map to control or quote chars and \0 maps to zero, for example \n
            // returns 10. The escape letter is consumed by ReadLogicalChar after the switch.
            switch (next)
            {
                case 'a':
                    result = '\a';
                    break;
                case 'b':
                    result = '\b';
                    break;
                case 'n':
                    result = '\n';
                    break;
                case 't':
                    result = '\t';
                    break;
                case 'v':
                    result = '\v';
                    break;
                case 'r':
                    result = '\r';
                    break;
                case '\\':
                    result = '\\';
                    break;
                case 'f':
                    result = '\f';
                    break;
                case '0':
                    result = 0;
                    break;
                case '"':
                    result = '"';
                    break;
                case '\'':
                    result = '\'';
                    break;
                // \x reads a variable count of hex digits through ReadHexDigits(-1), and a good
                // read returns here without consuming anything further.
                case 'x':
                    result = ReadHexDigits(-1, out surrogate, out unknown);
                    if (!unknown)
                    {
                        return result;
                    }
                    break;
                case 'u':
                case 'U':
                    return ReadHexEscape(next, out surrogate);
                default:
                    unknown = true;
                    result = 0;
                    break;
            }

            // Unknown escapes, and a failed \x, report error 1009 at the current location and
            // return the escape letter. That letter is still held in kind, so the next
            // ReadLogicalChar returns it again.
            if (unknown)
            {
                surrogate = 0;
                errors.Error(1009, GetLocation(), Messages.StringTable.Get(67106), ((char)next).ToString());
                return next;
            }

            ReadLogicalChar();
            surrogate = 0;
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ReadHexEscape(int ch, out int surrogate)
        {
            bool invalid;
            int result;
            if (ch == 'U')
            {
                result = ReadHexDigits(8, out surrogate, out invalid);
            }
            else
            {
                result = ReadHexDigits(4, out surrogate, out invalid);
            }

            if (invalid)
            {
                errors.Error(1009, GetLocation(), Messages.StringTable.Get(67180));
            }
            return result;
        }

        /// <summary>
        /// Looks at the next char without taking it: the pushback slot first, else reader.Peek().
        /// Unlike PeekChar, this leaves kind empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int PeekSourceChar()
        {
            if (kind != -1)
            {
                return kind;
            }
            return reader.Peek();
        }

        /// <summary>
        /// The peek fills kind, so calling UnreadChar right after this throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasPendingChars()
        {
            return PeekChar() != -1 || AllowTrailing;
        }

        /// <summary>
        /// Value and value() both return parsedValue.
        /// </summary>
        public object Value
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return parsedValue; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object value()
        {
            return parsedValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ReadRecordedChar()
        {
            // The char from ReadTrackedChar is also kept in currentState.
            currentState = ReadTrackedChar();
            return currentState;
        }

        /// <summary>
        /// Returns the next char with line breaks normalised: the pushback slot is taken first,
        /// else reader.Read2().
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ReadLogicalChar()
        {
            int ch;
            if (kind != -1)
            {
                ch = kind;
                kind = -1;
            }
            else
            {
                ch = reader.Read2();
            }

            // A CR peeks ahead. If an LF follows, clearing kind drops it, so CRLF yields one '\n'
            // and one line advance. A lone CR also becomes '\n', and the peeked char stays in
            // kind.
            if (ch == '\r')
            {
                if (PeekChar() == '\n')
                {
                    kind = -1;
                }
                ch = '\n';
                AdvanceLine();
            }
            else if (ch == '\n' || ch == 0x2028 || ch == 0x2029)
            {
                AdvanceLine();
            }
            else
            {
                columnStart++;
            }
            return ch;
        }

        /// <summary>
        /// depthCount keeps the column of the line that just ended, so UnreadChar of the break can
        /// restore it. For example, a break read at column 7 sets depthCount to 7 and the column to
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AdvanceLine()
        {
            lineNumber++;
            position++;
            depthCount = columnStart;
            columnStart = 0;
        }

        /// <summary>
        /// Only one char can be pushed back. A second pushback, or one after PeekChar filled the
        /// slot, throws ConfigurationException naming both chars.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UnreadChar(int ch)
        {
            if (kind != -1)
            {
                throw new ConfigurationException(string.Format(Messages.StringTable.Get(67240), (char)kind, (char)ch), new object[] { GetLocation() });
            }

            // Unreading a line break, or any char at column 0, steps back a line and restores the
            // column from depthCount. Otherwise the column drops by one, for example from 6 to 5.
            if (ch == '\n' || columnStart == 0 || ch == 0x2028 || ch == 0x2029)
            {
                lineNumber--;
                position--;
                columnStart = depthCount;
            }
            else
            {
                columnStart--;
            }
            kind = ch;
        }

        /// <summary>
        /// Skips blanks, then collects the run of lowercase ASCII letters into buffer. Returns its
        /// length and leaves the first char after the run in ch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ScanBufferedToken(out int ch)
        {
            int length = 0;
            ch = ReadLogicalChar();
            while (ch == ' ' || ch == '\t')
            {
                ch = ReadLogicalChar();
            }

            while (ch >= 'a' && ch <= 'z')
            {
                buffer[length++] = (char)ch;
                ch = ReadLogicalChar();
                if (ch == '\\')
                {
                    int next = PeekChar();
                    if (next == 'U' || next == 'u')
                    {
                        int surrogate;
                        ch = ReadHexEscape(next, out surrogate);
                        if (surrogate != 0)
                        {
                            if (IsIdentifierChar((char)ch))
                            {
                                buffer[length++] = (char)ch;
                            }
                            ch = surrogate;
                        }
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Fills kind from reader.Read2() when it is empty, so the next ReadLogicalChar returns
        /// this same char.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int PeekChar()
        {
            if (kind == -1)
            {
                kind = reader.Read2();
            }
            return kind;
        }
    }
}
