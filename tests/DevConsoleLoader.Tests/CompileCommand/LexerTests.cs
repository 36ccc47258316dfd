// ArgumentLexing.ArgumentLexer: source text read through BufferedStreamReader comes out as the
// parser's token codes (423 literal, 424 name) with their values, and faults are reported.
using System.Collections.Generic;
using System.IO;
using System.Text;
using ArgumentLexing;
using Context;
using Dynamic.Conversion;
using Hashing;
using BufferedReaders;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.CompileCommand
{
    public class LexerTests
    {
        static List<KeyValuePair<int, object>> Lex(string text, Listener listener, int block = 0)
        {
            Sinks.DiagnosticSink sink = new Sinks.DiagnosticSink(listener);
            BufferedStreamReader reader = new BufferedStreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)), Encoding.UTF8, null);
            // The module gets no builder or assembly, only the sink, so reading tokens needs no
            // emit context.
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, sink);
            ArgumentLexer lexer = new ArgumentLexer(reader, new DocumentTree.ResourceNode(module, "a.cs"), module, sink, new HashState());
            // The block argument goes into lexer.Line before the first token; the parenthesis test
            // passes 1 and gets a different code for each use of "(".
            lexer.Line = block;
            List<KeyValuePair<int, object>> tokens = new List<KeyValuePair<int, object>>();
            int code;
            // The value is read right after each token, while it still belongs to that token;
            // reading stops when input runs out or code 257 comes.
            while (lexer.HasMoreInput() && (code = lexer.NextToken()) != 257)
                tokens.Add(new KeyValuePair<int, object>(code, lexer.value()));
            return tokens;
        }

        static object Literal(KeyValuePair<int, object> token)
        {
            Assert.Equal(423, token.Key);
            // A literal's value is a ValueNode, and GetValue gives the constant already typed, so
            // the asserts below compare int, uint, long, char and so on exactly.
            return ((ValueNode)token.Value).GetValue();
        }

        [Fact]
        public void NumbersTakeTheTypeOfTheirValueAndSuffix()
        {
            Listener listener = new Listener();
            var tokens = Lex("7 2147483648 4294967296 9223372036854775808 5u 5L 5UL 0x1F 0b101 1_000 1.5 2e3 2f .5m 1.ToString", listener);
            Assert.Equal(7, Literal(tokens[0]));
            // The type is the first of int, uint, long and ulong that holds the value: 2147483648
            // is one past int's maximum, so uint; 4294967296 is one past uint's, so long;
            // 9223372036854775808 is one past long's, so ulong.
            Assert.Equal(2147483648u, Literal(tokens[1]));
            Assert.Equal(4294967296L, Literal(tokens[2]));
            Assert.Equal(9223372036854775808ul, Literal(tokens[3]));
            Assert.Equal(5u, Literal(tokens[4]));
            Assert.Equal(5L, Literal(tokens[5]));
            Assert.Equal(5ul, Literal(tokens[6]));
            Assert.Equal(31, Literal(tokens[7]));
            Assert.Equal(5, Literal(tokens[8]));
            Assert.Equal(1000, Literal(tokens[9]));
            Assert.Equal(1.5, Literal(tokens[10]));
            Assert.Equal(2000.0, Literal(tokens[11]));
            Assert.Equal(2f, Literal(tokens[12]));
            Assert.Equal(0.5m, Literal(tokens[13]));
            // 1.ToString: the integer, then member access.
            Assert.Equal(1, Literal(tokens[14]));
            Assert.Equal(379, tokens[15].Key);
            Assert.Equal(424, tokens[16].Key);
            Assert.Empty(listener.Codes);

            Lex("18446744073709551616 1e999", listener);
            // The listener was still empty from the first call, so these two codes come from the
            // two out-of-range literals.
            Assert.Equal(new[] { 1021, 594 }, listener.Codes);
        }

        [Fact]
        public void NamesAreInternedAndVerbatimOrEscapedNamesRead()
        {
            Listener listener = new Listener();
            var tokens = Lex("_count x1 @class \\u0061b ab _count", listener);
            Assert.Equal(new[] { 424, 424, 424, 424, 424, 424 }, tokens.ConvertAll(t => t.Key));
            Assert.Equal(new[] { "_count", "x1", "class", "ab", "ab", "_count" }, tokens.ConvertAll(t => ((ArgumentSpec)t.Value).Value));
            // The two "_count" tokens share one string instance, so the name was interned rather
            // than built twice.
            Assert.Same(((ArgumentSpec)tokens[0].Value).Value, ((ArgumentSpec)tokens[5].Value).Value);
            // The column is that of the "@", counted from 1: "_count" fills columns 1 to 6 and
            // "x1" fills 8 and 9, so "@" is at 11.
            Assert.Equal("a.cs(1,11)", ((ArgumentSpec)tokens[2].Value).GetLocation().ToString());
            Assert.Empty(listener.Codes);
        }

        [Fact]
        public void StringsAndCharactersDecodeTheirEscapes()
        {
            Listener listener = new Listener();
            var tokens = Lex("\"a\\tb\\u0041\\x42\\\"\" @\"c:\\d\"\"e\r\nf\" '\\n' 'q' \"\\U0001F600\"", listener);
            Assert.Equal("a\tbAB\"", Literal(tokens[0]));
            // Inside the verbatim string, a doubled quote gives one quote, and the CR LF line
            // break comes out as a single "\n".
            Assert.Equal("c:\\d\"e\nf", Literal(tokens[1]));
            Assert.Equal('\n', Literal(tokens[2]));
            Assert.Equal('q', Literal(tokens[3]));
            Assert.Equal("\U0001F600", Literal(tokens[4]));
            tokens = Lex("$\"a{b}c{{d}}\\n\"", listener);
            // The interpolated string becomes a start part (367), the name b (424) and an end part
            // (368); the doubled braces and the "\n" escape are decoded in the end part.
            Assert.Equal(new[] { 367, 424, 368 }, tokens.ConvertAll(t => t.Key));
            Assert.Equal("a", ((ValueNode)tokens[0].Value).GetValue());
            Assert.Equal("c{d}\n", ((ValueNode)tokens[2].Value).GetValue());
            Assert.Empty(listener.Codes);
        }

        [Fact]
        public void FaultsInLiteralsAreReportedAndReadingGoesOn()
        {
            Listener listener = new Listener();
            var tokens = Lex("\"a\\qb\" \"open\nx '' 'ab' /* end", listener);
            // Five codes are expected for the five faulty spots, in order: the bad escape, the
            // line break in the string, the empty and the two-character char literals, and the
            // unclosed comment.
            Assert.Equal(new[] { 1009, 1010, 1011, 1012, 1035 }, listener.Codes);
            // The unclosed string ends at the line break with the text read so far, and x on the
            // next line is still read as a name.
            Assert.Equal("open", Literal(tokens[1]));
            Assert.Equal(424, tokens[2].Key);
        }

        [Fact]
        public void OperatorsTypeArgumentsAndComments()
        {
            Listener listener = new Listener();
            var tokens = Lex("a += b >> 2 ?? c => d :: e // note\n List<int?> x; p < q; a?.b /* c */ !=", listener);
            // "<" after List is 420 and is closed by 422, but "<" between p and q is 388; "?."
            // gives 365 and then the same member-access 379 as in 1.ToString.
            Assert.Equal(new[] { 424, 411, 424, 401, 423, 419, 424, 344, 424, 397, 424,
                424, 420, 424, 358, 422, 424, 382, 424, 388, 424, 382, 424, 365, 379, 424, 405 }, tokens.ConvertAll(t => t.Key));
            // Inside a block, ( is told apart by reading ahead: cast, lambda, deconstruction, group.
            tokens = Lex("(T)x; (a) => a; (a, b) = p; (a + b);", listener, 1);
            // The opening parenthesis is 426 for the cast, 425 for the lambda, 430 for the
            // deconstruction and 377 for the group; the closing one is 378 in every case.
            Assert.Equal(new[] { 426, 424, 378, 424, 382, 425, 424, 378, 344, 424, 382,
                430, 424, 380, 424, 378, 387, 424, 382, 377, 424, 384, 424, 378, 382 }, tokens.ConvertAll(t => t.Key));
            Assert.Empty(listener.Codes);
        }

        [Fact]
        public void DirectivesStandAloneOnTheirLine()
        {
            Listener listener = new Listener();
            // The directive words come from the hidden string table, so no spelled word names a
            // directive: it is reported as unknown (1024) and its line is passed over.
            var tokens = Lex("  #if DEBUG\nx\n", listener);
            Assert.Equal(new[] { 1024 }, listener.Codes);
            // Only the directive's own line is passed over, so x on the next line still comes out
            // as a name.
            Assert.Equal(new[] { 424 }, tokens.ConvertAll(t => t.Key));
            tokens = Lex("x #error", listener);
            // The listener keeps 1024 from the call before, so "x #error", a directive that is not
            // alone on its line, adds only 1040.
            Assert.Equal(new[] { 1024, 1040 }, listener.Codes);
        }
    }
}
