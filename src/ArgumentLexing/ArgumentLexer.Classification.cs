/*
 * Classifies console argument text. Character tests decide which characters may appear in names,
 * IsValidIdentifier and IsKeyword check whole strings, and ReadToken, MatchPattern and
 * ReadNextValue walk the integer token codes returned by ReadRecordedChar. ReadToken keeps reading
 * codes, tracking a nesting depth and two flags, until it can give one verdict code. MatchPattern
 * consumes a run of codes and reports whether it fits a bracketed shape, recursing for nested
 * groups and counting some codes through its ref argument. ReadNextValue returns the next code
 * without the caller keeping the read.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using TokenSources;

namespace ArgumentLexing
{
    internal partial class ArgumentLexer : LexerBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsIdentifierChar(char a)
        {
            if (a >= 'a' && a <= 'z')
            {
                return true;
            }
            if (a >= 'A' && a <= 'Z')
            {
                return true;
            }
            if (a == '_')
            {
                return true;
            }
            if (a >= '0' && a <= '9')
            {
                return true;
            }
            // Any other ASCII character is rejected outright; only characters from 128 upward
            // reach the category lookup.
            return a < 128 ? false : IsUnicodeIdentifierChar(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsIdentifierLetterCategory(char a)
        {
            var b = char.GetUnicodeCategory(a);
            switch (b)
            {
                case UnicodeCategory.UppercaseLetter:
                case UnicodeCategory.LowercaseLetter:
                case UnicodeCategory.TitlecaseLetter:
                case UnicodeCategory.ModifierLetter:
                case UnicodeCategory.OtherLetter:
                case UnicodeCategory.LetterNumber:
                    return true;
                default:
                    return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsUnicodeIdentifierChar(char a)
        {
            switch (char.GetUnicodeCategory(a))
            {
                case UnicodeCategory.UppercaseLetter:
                case UnicodeCategory.LowercaseLetter:
                case UnicodeCategory.TitlecaseLetter:
                case UnicodeCategory.ModifierLetter:
                case UnicodeCategory.OtherLetter:
                case UnicodeCategory.NonSpacingMark:
                case UnicodeCategory.SpacingCombiningMark:
                case UnicodeCategory.DecimalDigitNumber:
                case UnicodeCategory.LetterNumber:
                case UnicodeCategory.ConnectorPunctuation:
                    return true;
                case UnicodeCategory.Format:
                    // Format characters count as name characters, except U+FEFF, which is rejected
                    // by its exact value.
                    return a != '\uFEFF';
                default:
                    return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsKeyword(object a)
        {
            return DirectiveNames.Contains((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadToken()
        {
            int previous, current, depth = 0;
            bool comment = false, escape = false, exclude = false;
            // The reset to -1 lets the first pass see previous as -1, which case 364/424 treats
            // like a group opener.
            currentState = -1;
            while (true)
            {
                previous = currentState;
                ReadRecordedChar();
                // The code is read back from currentState after each ReadRecordedChar call, and
                // the old value is kept in previous for the cases that depend on the prior code.
                current = currentState;
                switch (current)
                {
                    case 265:
                    case 267:
                    case 270:
                    case 275:
                    case 280:
                    case 289:
                    case 296:
                    case 301:
                    case 305:
                    case 317:
                    case 319:
                    case 323:
                    case 331:
                    case 332:
                    case 335:
                    case 338:
                    case 358:
                    case 392:
                        if (depth == 0)
                        {
                            comment = true;
                        }
                        break;
                    case 295:
                    case 307:
                    case 314:
                        escape = comment = false;
                        break;
                    case 364:
                    case 424:
                        // The outcome depends on what came just before. After nothing, 380, 397 or
                        // 420, escape is set. After 379, comment is cleared and escape is set.
                        // After anything else, both flags are cleared.
                        if (previous == -1 || previous == 380 || previous == 397 || previous == 420)
                        {
                            if (depth == 0)
                            {
                                escape = true;
                            }
                        }
                        else if (previous == 379)
                        {
                            if (depth == 0)
                            {
                                comment = false;
                                escape = true;
                            }
                        }
                        else
                        {
                            escape = comment = false;
                        }
                        break;
                    case 379:
                    case 397:
                        // These codes end the scan with 377 unless they directly follow 422 or
                        // 424.
                        if (previous != 422 && previous != 424)
                        {
                            return 377;
                        }
                        break;
                    case 375:
                    case 420:
                        // The post-increment means only the first opener at depth zero sets
                        // comment. Deeper openers only raise the count.
                        if (depth++ == 0)
                        {
                            comment = true;
                        }
                        break;
                    case 376:
                    case 422:
                        depth--;
                        break;
                    case 380:
                        if (depth == 0)
                        {
                            // Setting depth to 100 makes every later depth == 0 test fail until a
                            // hundred closers have been read. This freezes both flags, and exclude
                            // unlocks the 430 result.
                            depth = 100;
                            escape = comment = false;
                            exclude = true;
                        }
                        break;
                    case 378:
                        // Case 378 makes one more read and decides the result from that code. 344
                        // always gives 425. 387 gives 430 only after an exclude. While comment is
                        // set, 382 gives 377 and all else 426. Without escape the result is 377.
                        ReadRecordedChar();
                        if (currentState == 344)
                        {
                            return 425;
                        }
                        if (currentState == 387 && exclude)
                        {
                            return 430;
                        }
                        if (comment)
                        {
                            return currentState == 382 ? 377 : 426;
                        }
                        if (!escape)
                        {
                            return 377;
                        }
                        // Trace: start with 364 (previous -1, depth 0), which sets escape. Then
                        // 378 followed by 264 has comment false and escape true, so it reaches
                        // this switch and returns 426.
                        switch (currentState)
                        {
                            case 264:
                            case 265:
                            case 267:
                            case 270:
                            case 271:
                            case 275:
                            case 276:
                            case 277:
                            case 278:
                            case 280:
                            case 286:
                            case 288:
                            case 289:
                            case 296:
                            case 301:
                            case 303:
                            case 304:
                            case 317:
                            case 319:
                            case 320:
                            case 323:
                            case 326:
                            case 327:
                            case 328:
                            case 330:
                            case 331:
                            case 332:
                            case 333:
                            case 334:
                            case 335:
                            case 364:
                            case 377:
                            case 383:
                            case 386:
                            case 423:
                            case 424:
                                return 426;
                            default:
                                return 377;
                        }
                    default:
                        return 377;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidIdentifier(object a)
        {
            var b = 0;
            if (a == null) return false;
            if (((string)a).Length == 0)
            {
                return false;
            }
            if (!IsIdentifierStartChar(((string)a)[0])) return false;
            for (b = 1; b < ((string)a).Length; b++)
            {
                if (!IsIdentifierChar(((string)a)[b])) return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MatchPattern(ref int a)
        {
            while (true)
            {
                int token = ReadRecordedChar();
                int depth = 0;
                bool counting = false;
                if (token == 375)
                {
                    // Skips everything up to the matching 376, but reaching 257 first ends the
                    // match as true.
                    while ((token = ReadRecordedChar()) != 376)
                    {
                        if (token == 257)
                        {
                            return true;
                        }
                    }
                    // After a 375…376 group, counting starts with depth 0. The counting loop then
                    // treats 380 as success only after an extra 377 has raised depth to 1.
                    counting = true;
                }
                else
                {
                    if (token == 295 || token == 307)
                    {
                        // A single 295 or 307 prefix is skipped. If a second one follows, the case
                        // below returns true.
                        token = ReadRecordedChar();
                    }
                    switch (token)
                    {
                        case 265:
                        case 267:
                        case 270:
                        case 275:
                        case 280:
                        case 289:
                        case 296:
                        case 301:
                        case 305:
                        case 317:
                        case 319:
                        case 323:
                        case 331:
                        case 332:
                        case 335:
                        case 338:
                        case 424:
                            break;
                        case 295:
                        case 307:
                            return true;
                        case 377:
                            depth = 1;
                            counting = true;
                            break;
                        case 380:
                            do
                            {
                                a = a + 1;
                                token = ReadRecordedChar();
                            } while (token == 380);
                            if (token != 422)
                            {
                                return false;
                            }
                            a = a + 1;
                            return true;
                        case 422:
                            a = 1;
                            return true;
                        default:
                            return false;
                    }
                }

                if (counting)
                {
                    while (true)
                    {
                        int next = ReadRecordedChar();
                        // While counting, 257 or 422 fails the match. 377 nests deeper, 378 backs
                        // out and fails once depth drops to zero or below, and 380 succeeds only
                        // at depth 1.
                        if (next == 257 || next == 422)
                        {
                            return false;
                        }
                        if (next == 380)
                        {
                            if (depth == 1)
                            {
                                return true;
                            }
                        }
                        else if (next == 377)
                        {
                            depth++;
                        }
                        else if (next == 378)
                        {
                            if ((depth = depth - 1) <= 0)
                            {
                                return false;
                            }
                        }
                    }
                }

                // Tail loop: 422 ends the match as true, and 358/392 are skipped. 420 recurses
                // with a throwaway counter. 375 must be closed by 376 after any number of 380s.
                // 380, 379 or 397 restart the outer loop with a fresh code.
                while (true)
                {
                    token = ReadRecordedChar();
                    if (token == 422)
                    {
                        return true;
                    }
                    if (token == 380 || token == 379 || token == 397)
                    {
                        break;
                    }
                    if (token == 358 || token == 392)
                    {
                        continue;
                    }
                    if (token == 420)
                    {
                        int nested = 0;
                        if (MatchPattern(ref nested))
                        {
                            continue;
                        }
                        return false;
                    }
                    if (token == 375)
                    {
                        do
                        {
                            token = ReadRecordedChar();
                        } while (token == 380);
                        if (token == 376)
                        {
                            continue;
                        }
                    }
                    return false;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ReadNextValue()
        {
            PushState();
            int a = ReadRecordedChar();
            RestoreState();
            return a;
        }
    }
}
