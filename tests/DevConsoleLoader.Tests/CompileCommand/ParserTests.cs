// Scripting.Runtime.StackMachine: the parser over the tokenizer of one source. Its tables have no
// contents, so a parse ends where Interpret first reads them, and that reaches Run's caller.
using System;
using System.IO;
using System.Text;
using Context;
using DocumentTree;
using Hashing;
using BufferedReaders;
using Scripting.Runtime;
using Xunit;
using static DevConsoleLoader.Tests.CompilerTestSupport;

namespace DevConsoleLoader.Tests.CompileCommand
{
    public class ParserTests
    {
        [Fact]
        public void ParseEndsWhereTheAbsentTablesAreFirstRead()
        {
            Listener listener = new Listener();
            Sinks.DiagnosticSink sink = new Sinks.DiagnosticSink(listener);
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, sink);
            ResourceNode file = new ResourceNode(module, "a.cs");
            byte[] source = Encoding.UTF8.GetBytes("class A { static int F() { return 1 + 2; } }");
            BufferedStreamReader reader = new BufferedStreamReader(new MemoryStream(source), Encoding.UTF8, null);
            StackMachine parser = new StackMachine(reader, file, sink, new HashState());

            // The first-commit code reads literalTable[0] before any token, with no check: the
            // null table throws, no syntax error is reported and nothing is declared in the file.
            Assert.Throws<NullReferenceException>(() => parser.Run());
            Assert.Empty(listener.Codes);
            Assert.Empty(file.GetMembers());
        }
    }
}
