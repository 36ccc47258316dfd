// The compile command's stages after parsing, which RunCommand can't reach while the parser's
// tables are absent: types declared as the parser declares them (in a source file of the module,
// one nested in the other) are defined, emitted and closed, and the assembly is saved.
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using CommandRunner;
using Diagnostics.Reporting;
using Xunit;

namespace DevConsoleLoader.Tests.CompileCommand
{
    public class CommandBuildTests
    {
        [Fact]
        public void DeclaredTypesAreEmittedIntoTheSavedAssembly()
        {
            string dir = Path.Combine(Path.GetTempPath(), "C7CommandBuild");
            Directory.CreateDirectory(dir);
            string output = Path.Combine(dir, "Built.dll");
            File.Delete(output);
            DispatchQueue settings = new DispatchQueue();
            StringWriter printed = new StringWriter();
            CommandRunner.Binder binder = new CommandRunner.Binder(settings, new DiagnosticPrinters.RewriterBase(printed));
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Built"), AssemblyBuilderAccess.RunAndSave, dir);
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(assembly.DefineDynamicModule("Built", "Built.dll"), new AssemblyHandles.AssemblyHandle(assembly), binder.GetReport(), settings);
            new AssemblyResolution.AssemblyResolver(module, settings.References).RegisterReferences(module);

            DocumentTree.ResourceNode file = new DocumentTree.ResourceNode(module, "a.cs");
            module.AddMember(file);
            Reporting.ReportSink outer = new Reporting.ReportSink(file, new MemberNames.CacheOptions("Outer"), ModifierFlags.ModifierFlags.PUBLIC, null);
            file.AddDeclaredType(outer);
            outer.AddDeclaredType(new Reporting.ReportSink(outer, new MemberNames.CacheOptions("Inner"), ModifierFlags.ModifierFlags.PUBLIC, null));

            Assert.True(new CommandExecutor(binder).Build(module, assembly, output));
            Assembly saved = Assembly.Load(File.ReadAllBytes(output));
            Type inner = saved.GetType("Outer+Inner");
            Assert.NotNull(inner);
            Assert.True(inner.IsNestedPublic);
            Assert.Equal(typeof(object), inner.BaseType);
        }
    }
}
