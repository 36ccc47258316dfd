// The type outline (TypeDump) listing a type's members in MemberComparer's order, and the
// simple-name completion source answering for a prefix from the names its context can use.
using System;
using System.CodeDom.Compiler;
using System.IO;
using Context;
using Data.Options;
using PrefixCompletion;
using Xunit;
using MessageExceptions;

namespace DevConsoleLoader.Tests.TypeOutline
{
    public class OutlineAndCompletionTests
    {
        /// <summary>
        /// Alpha's three overloads are declared out of the expected order; Zulu and Count are
        /// static.
        /// </summary>
        public class Sample
        {
            public int Beta() { return 0; }
            public void Alpha(Action callback) { }
            public void Alpha(int value, string text) { }
            public void Alpha(int value) { }
            public static void Zulu() { }
            public int Item { get; set; }
            public static int Count { get; set; }
        }

        /// <summary>
        /// The expected order puts methods before properties and, within each kind, static members
        /// (Zulu, Count) before instance ones.
        /// </summary>
        [Fact]
        public void OutlineListsMembersStaticFirstThenByNameAndParameters()
        {
            StringWriter text = new StringWriter();
            // Written into a StringWriter so the whole outline can be split into lines afterwards.
            new TypeDump.TypeDeclarationWriter(typeof(Sample), new IndentedTextWriter(text), true, false, false).WriteType();
            // Each member line, as its name and the parameter types written after it.
            string[] names = { "Zulu", "Alpha", "Beta", "Count", "Item" };
            string[] types = { "Action", "Int32", "String" };
            var members = new System.Collections.Generic.List<string>();
            foreach (string line in text.ToString().Split('\n'))
            {
                // Only lines naming a member are kept; the first match in the names array wins
                // when a line mentions two names.
                string name = Array.Find(names, n => line.Contains(n));
                if (name == null)
                {
                    continue;
                }
                // Only text after the name is searched, so Beta's int return type adds nothing,
                // and types are appended in the types array's order, giving "Alpha Int32 String".
                string rest = line.Substring(line.IndexOf(name) + name.Length);
                foreach (string type in types)
                {
                    if (rest.Contains(type))
                    {
                        name += " " + type;
                    }
                }
                members.Add(name);
            }
            Assert.Equal(new[] { "Zulu", "Alpha Action", "Alpha Int32", "Alpha Int32 String", "Beta", "Count", "Item" }, members);
        }

        [Fact]
        public void PrefixCompletionAnswersTheRestOfEachNameOnce()
        {
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(null, null, new Sinks.DiagnosticSink(null));
            // player is added twice, and score does not start with "pl".
            foreach (string name in new[] { "player", "score", "plane", "player" })
            {
                module.AddMember(new Checksums.ChecksumCalculator(null, null, ModifierFlags.ModifierFlags.STATIC, new MemberNames.CacheOptions(name), null));
            }
            // The answer comes as a thrown MultiMessageException rather than a return value.
            MultiMessageException answer = Assert.Throws<MultiMessageException>(() => new PrefixCompletionSource("pl", SourceLocation.Null).Resolve(new OptionSet(module)));
            Assert.Equal("pl", answer.Detail);
            Assert.Equal(new[] { "ayer", "ane" }, answer.Messages);
        }
    }
}
