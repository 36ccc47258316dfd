// The compile command, CommandHost.RunCommand: its answer and the error it writes on arguments it
// can't take, the settings its arguments give, and how far a source file gets with the parser's
// tables absent.
using System;
using System.IO;
using CommandRunner;
using Diagnostics.Reporting;
using Xunit;

namespace DevConsoleLoader.Tests.CompileCommand
{
    public class CommandRunTests
    {
        [Fact]
        public void UnknownOptionIsReportedAndAnswersFalse()
        {
            StringWriter output = new StringWriter();
            Assert.False(CommandHost.RunCommand(new[] { "-bogus", "a.cs" }, output));
            Assert.Equal("2007: -bogus", output.ToString().Trim());
        }

        [Fact]
        public void NoSourceFileIsReportedAndAnswersFalse()
        {
            StringWriter output = new StringWriter();
            Assert.False(CommandHost.RunCommand(new[] { "-out:a.dll", "-unsafe" }, output));
            Assert.StartsWith("2008:", output.ToString().Trim());
        }

        [Fact]
        public void SourceFileReachesTheParserWhichStopsAtItsAbsentTables()
        {
            string dir = Path.Combine(Path.GetTempPath(), "C7CommandRun");
            Directory.CreateDirectory(dir);
            string source = Path.Combine(dir, "a.cs");
            string assembly = Path.Combine(dir, "a.dll");
            File.WriteAllText(source, "class A { }");
            File.Delete(assembly);
            StringWriter output = new StringWriter();

            // The parser's first table read (the absent literalTable) throws, and nothing between
            // it and RunCommand's caller catches it.
            NullReferenceException thrown = Assert.Throws<NullReferenceException>(() => CommandHost.RunCommand(new[] { source, "-out:" + assembly }, output));
            Assert.Equal(typeof(Scripting.Runtime.StackMachine), thrown.TargetSite.DeclaringType);
            Assert.Equal("Interpret", thrown.TargetSite.Name);
            Assert.Equal("", output.ToString());
            Assert.False(File.Exists(assembly));

            // A source that can't be opened is reported and the run answers false.
            Assert.False(CommandHost.RunCommand(new[] { Path.Combine(dir, "missing.cs"), "-out:" + assembly }, output));
            Assert.StartsWith("2001: ", output.ToString());

            // A reference that can't be found stops the run at the import, before the parser.
            output = new StringWriter();
            Assert.False(CommandHost.RunCommand(new[] { source, "-r:NoSuchLibrary", "-out:" + assembly }, output));
            Assert.Equal("6: NoSuchLibrary", output.ToString().Trim());
        }

        [Fact]
        public void ArgumentsGiveTheSettingsTheReadersRead()
        {
            DispatchQueue settings = new CommandParser(new StringWriter()).Parse(new[] { "x.cs", "-out:o.dll", "-r:a.dll,b", "-unsafe", "-optimize+", "-nostdlib", "-warn:2", "-langversion:5", "y.cs" });
            Assert.Equal(new[] { "x.cs", "y.cs" }, settings.SourceFiles);
            Assert.Equal(new[] { "a.dll", "b" }, settings.References);
            Assert.Equal("o.dll", settings.OutputFile);
            Assert.True(settings.AllowUnsafe && settings.UnsafeEnabled && settings.IsEnabled);
            Assert.True(settings.Optimize);
            Assert.False(settings.StdLib);
            Assert.Equal(2, settings.WarningLevel);
            Assert.Equal(5, (int)settings.LanguageVersion);
            Assert.Equal(7, (int)new CommandParser(new StringWriter()).Parse(new[] { "x.cs" }).LanguageVersion);
            Assert.Null(new CommandParser(new StringWriter()).Parse(new[] { "x.cs", "-warn:9" }));
        }
    }
}
