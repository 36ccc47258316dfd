/*
 * Fills the static lookup tables the lexer consults when splitting console input into tokens. Six
 * character sets are built by reading strings from Messages.StringTable by index and turning each
 * into a char array. A fixed whitespace set is added. Keyword strings are then paired with integer
 * token codes, and directive strings with DirectiveKind values. Number parsing is fixed to the
 * invariant culture. All of this runs once, before any instance or static member of ArgumentLexer
 * is first used.
 */
using System.Collections.Generic;
using System.Globalization;
using TokenSources;

namespace ArgumentLexing
{
    internal partial class ArgumentLexer : LexerBase
    {
        /// <summary>
        /// The runtime runs a static constructor once per type, before first use. If any step here
        /// throws, for example because a string table lookup yields null before ToCharArray, the
        /// type becomes unusable and every later use throws TypeInitializationException.
        /// </summary>
        static ArgumentLexer()
        {
            // Each set holds one char per character of the fetched string, with duplicates kept.
            // Index 66168 is read again further down for DirectiveKind.Warning, so the separator
            // set and that directive name come from the same entry.
            SeparatorChars = Messages.StringTable.Get(66168)
                .ToCharArray();
            TrimChars = Messages.StringTable.Get(66186)
                .ToCharArray();
            OperatorChars = Messages.StringTable.Get(66204)
                .ToCharArray();
            PunctuationChars = Messages.StringTable.Get(66222)
                .ToCharArray();
            DelimiterChars = Messages.StringTable.Get(66242)
                .ToCharArray();
            // Index 61496 is also registered further down as the keyword with code 276, so these
            // special characters and that keyword share one string.
            SpecialChars = Messages.StringTable.Get(61496)
                .ToCharArray();
            // Only space and tab are listed here, so newline, carriage return and other Unicode
            // whitespace are not part of this set.
            WhitespaceChars = new[] {
                ' ',
                '\t'
            };
            // The set starts empty, and no line in this constructor adds to it directly.
            DirectiveNames = new HashSet<string>();

            // This is a jagged array with eleven outer slots, and each slot stays null until
            // something assigns it. It is allocated before the RegisterIntKeyword calls below,
            // which pass int codes matching its DirectiveTable<int> element type.
            NumericTables = new DirectiveTable<int>[11][];
            // The token codes run mostly from 261 to 371 but are not registered in numeric order.
            // For example, 362, 361 and 360 come in descending order here, 316 is registered
            // before 315, and 341 and 343 come before 340. Some values in that range, such as 277,
            // 344 and 346, are not registered anywhere in this constructor.
            RegisterIntKeyword(Messages.StringTable.Get(27174), 342);
            RegisterIntKeyword(Messages.StringTable.Get(62114), 362);
            RegisterIntKeyword(Messages.StringTable.Get(62092), 361);
            RegisterIntKeyword(Messages.StringTable.Get(62068), 360);
            RegisterIntKeyword(Messages.StringTable.Get(61354), 261);
            RegisterIntKeyword(Messages.StringTable.Get(61374), 262);
            RegisterIntKeyword(Messages.StringTable.Get(61382), 263);
            RegisterIntKeyword(Messages.StringTable.Get(61392), 264);
            RegisterIntKeyword(Messages.StringTable.Get(41642), 265);
            RegisterIntKeyword(Messages.StringTable.Get(61404), 266);
            RegisterIntKeyword(Messages.StringTable.Get(41490), 267);
            RegisterIntKeyword(Messages.StringTable.Get(61418), 268);
            RegisterIntKeyword(Messages.StringTable.Get(61430), 269);
            RegisterIntKeyword(Messages.StringTable.Get(41654), 270);
            RegisterIntKeyword(Messages.StringTable.Get(61444), 271);
            RegisterIntKeyword(Messages.StringTable.Get(40896), 272);
            RegisterIntKeyword(Messages.StringTable.Get(61462), 273);
            RegisterIntKeyword(Messages.StringTable.Get(61476), 274);
            RegisterIntKeyword(Messages.StringTable.Get(41624), 275);
            RegisterIntKeyword(Messages.StringTable.Get(61496), 276);
            RegisterIntKeyword(Messages.StringTable.Get(40876), 278);
            RegisterIntKeyword(Messages.StringTable.Get(61514), 279);
            RegisterIntKeyword(Messages.StringTable.Get(41608), 280);
            // Index 61522 is also registered below as DirectiveKind.Else, so this keyword and that
            // directive share one string.
            RegisterIntKeyword(Messages.StringTable.Get(61522), 281);
            RegisterIntKeyword(Messages.StringTable.Get(40864), 282);
            RegisterIntKeyword(Messages.StringTable.Get(44520), 283);
            RegisterIntKeyword(Messages.StringTable.Get(61534), 284);
            RegisterIntKeyword(Messages.StringTable.Get(61554), 285);
            RegisterIntKeyword(Messages.StringTable.Get(42498), 286);
            RegisterIntKeyword(Messages.StringTable.Get(61570), 287);
            RegisterIntKeyword(Messages.StringTable.Get(61588), 288);
            RegisterIntKeyword(Messages.StringTable.Get(41594), 289);
            RegisterIntKeyword(Messages.StringTable.Get(61602), 290);
            RegisterIntKeyword(Messages.StringTable.Get(61612), 291);
            RegisterIntKeyword(Messages.StringTable.Get(61630), 292);
            // Code 370 is registered between 292 and 293, and 371 appears later between 318 and
            // 319. Their place in the call order does not follow their numeric value.
            RegisterIntKeyword(Messages.StringTable.Get(62334), 370);
            // Index 61642 is reused below for DirectiveKind.If, so the same word gets token code
            // 293 here and also acts as a directive name.
            RegisterIntKeyword(Messages.StringTable.Get(61642), 293);
            RegisterIntKeyword(Messages.StringTable.Get(61650), 294);
            RegisterIntKeyword(Messages.StringTable.Get(61670), 295);
            RegisterIntKeyword(Messages.StringTable.Get(41530), 296);
            RegisterIntKeyword(Messages.StringTable.Get(40910), 297);
            RegisterIntKeyword(Messages.StringTable.Get(40970), 298);
            RegisterIntKeyword(Messages.StringTable.Get(61678), 299);
            RegisterIntKeyword(Messages.StringTable.Get(61686), 300);
            RegisterIntKeyword(Messages.StringTable.Get(41540), 301);
            RegisterIntKeyword(Messages.StringTable.Get(61698), 302);
            RegisterIntKeyword(Messages.StringTable.Get(61720), 303);
            // Low indices such as 1300, 480, 498 and 3910 come from the same string table as the
            // rest. Only the index range differs, not the way the lookup works.
            RegisterIntKeyword(Messages.StringTable.Get(1300), 304);
            RegisterIntKeyword(Messages.StringTable.Get(41682), 305);
            RegisterIntKeyword(Messages.StringTable.Get(61730), 306);
            RegisterIntKeyword(Messages.StringTable.Get(49542), 307);
            RegisterIntKeyword(Messages.StringTable.Get(61750), 308);
            RegisterIntKeyword(Messages.StringTable.Get(61770), 309);
            RegisterIntKeyword(Messages.StringTable.Get(480), 310);
            RegisterIntKeyword(Messages.StringTable.Get(40948), 311);
            RegisterIntKeyword(Messages.StringTable.Get(498), 312);
            RegisterIntKeyword(Messages.StringTable.Get(61786), 313);
            RegisterIntKeyword(Messages.StringTable.Get(49532), 314);
            RegisterIntKeyword(Messages.StringTable.Get(61806), 316);
            RegisterIntKeyword(Messages.StringTable.Get(19036), 315);
            RegisterIntKeyword(Messages.StringTable.Get(41502), 317);
            RegisterIntKeyword(Messages.StringTable.Get(61822), 318);
            RegisterIntKeyword(Messages.StringTable.Get(62344), 371);
            RegisterIntKeyword(Messages.StringTable.Get(41516), 319);
            RegisterIntKeyword(Messages.StringTable.Get(61838), 320);
            RegisterIntKeyword(Messages.StringTable.Get(61854), 321);
            RegisterIntKeyword(Messages.StringTable.Get(61878), 322);
            RegisterIntKeyword(Messages.StringTable.Get(41666), 323);
            RegisterIntKeyword(Messages.StringTable.Get(40932), 324);
            RegisterIntKeyword(Messages.StringTable.Get(61894), 325);
            RegisterIntKeyword(Messages.StringTable.Get(3910), 326);
            RegisterIntKeyword(Messages.StringTable.Get(61910), 327);
            RegisterIntKeyword(Messages.StringTable.Get(42486), 328);
            RegisterIntKeyword(Messages.StringTable.Get(61924), 329);
            RegisterIntKeyword(Messages.StringTable.Get(61934), 330);
            RegisterIntKeyword(Messages.StringTable.Get(41568), 331);
            RegisterIntKeyword(Messages.StringTable.Get(41580), 332);
            RegisterIntKeyword(Messages.StringTable.Get(61950), 333);
            RegisterIntKeyword(Messages.StringTable.Get(61972), 334);
            RegisterIntKeyword(Messages.StringTable.Get(41552), 335);
            RegisterIntKeyword(Messages.StringTable.Get(61988), 336);
            RegisterIntKeyword(Messages.StringTable.Get(62002), 337);
            RegisterIntKeyword(Messages.StringTable.Get(41698), 338);
            RegisterIntKeyword(Messages.StringTable.Get(62020), 339);
            RegisterIntKeyword(Messages.StringTable.Get(62054), 341);
            RegisterIntKeyword(Messages.StringTable.Get(62136), 343);
            RegisterIntKeyword(Messages.StringTable.Get(62040), 340);
            RegisterIntKeyword(Messages.StringTable.Get(62162), 345);
            RegisterIntKeyword(Messages.StringTable.Get(62174), 347);
            RegisterIntKeyword(Messages.StringTable.Get(62186), 348);
            RegisterIntKeyword(Messages.StringTable.Get(62194), 349);
            RegisterIntKeyword(Messages.StringTable.Get(62210), 350);
            RegisterIntKeyword(Messages.StringTable.Get(62226), 351);
            RegisterIntKeyword(Messages.StringTable.Get(62240), 352);
            RegisterIntKeyword(Messages.StringTable.Get(62248), 353);
            RegisterIntKeyword(Messages.StringTable.Get(62258), 354);
            RegisterIntKeyword(Messages.StringTable.Get(62276), 355);
            RegisterIntKeyword(Messages.StringTable.Get(62298), 356);
            RegisterIntKeyword(Messages.StringTable.Get(62322), 357);
            RegisterIntKeyword(Messages.StringTable.Get(15884), 363);
            RegisterIntKeyword(Messages.StringTable.Get(54540), 364);
            // This is the last keyword registration, with code 366. Code 365 is not registered in
            // this constructor.
            RegisterIntKeyword(Messages.StringTable.Get(62386), 366);

            DirectiveTables = new DirectiveTable<DirectiveKind>[10][];
            // Three of these directive strings share their index with entries used above: 61642
            // (If), 61522 (Else) and 66168 (Warning, also the separator characters).
            RegisterValueKeyword(Messages.StringTable.Get(66258), DirectiveKind.Region);
            RegisterValueKeyword(Messages.StringTable.Get(66274), DirectiveKind.Endregion);
            RegisterValueKeyword(Messages.StringTable.Get(61642), DirectiveKind.If);
            RegisterValueKeyword(Messages.StringTable.Get(66296), DirectiveKind.Endif);
            RegisterValueKeyword(Messages.StringTable.Get(66310), DirectiveKind.Elif);
            RegisterValueKeyword(Messages.StringTable.Get(61522), DirectiveKind.Else);
            RegisterValueKeyword(Messages.StringTable.Get(66322), DirectiveKind.Define);
            RegisterValueKeyword(Messages.StringTable.Get(66338), DirectiveKind.Undef);
            RegisterValueKeyword(Messages.StringTable.Get(66352), DirectiveKind.Error);
            RegisterValueKeyword(Messages.StringTable.Get(66168), DirectiveKind.Warning);
            RegisterValueKeyword(Messages.StringTable.Get(66366), DirectiveKind.Pragma);
            RegisterValueKeyword(Messages.StringTable.Get(66382), DirectiveKind.Line);

            // The invariant culture always uses '.' as the decimal separator. Because of this,
            // console input such as 1.5 parses the same way whatever locale the game is running
            // under.
            InvariantFormat = NumberFormatInfo.InvariantInfo;
            // NumberStyles.Float allows leading and trailing whitespace, a leading sign, a decimal
            // point and an exponent, so "-2.5e3" is accepted. It does not allow thousands
            // separators, so "1,000" fails. Hexadecimal forms also fail.
            NumberParseStyles = NumberStyles.Float;
        }
    }
}
