/*
 * Runs one compilation from its settings to the assembly on disk: it defines the dynamic assembly
 * and module the output is built in, imports the core library and the references into the module
 * (AssemblyResolver), reads each source through BufferedStreamReader and parses it with
 * StackMachine (which tokenizes it with ArgumentLexer) into a source file of the module, then
 * runs the declared types through their steps: builders created, base types resolved, members
 * defined, the documentation file written when the settings name one (XmlBundleWriter), bodies
 * and attributes emitted, types closed; and saves the assembly where the settings say. Errors go
 * to the binder's report; any error stops the run before the next stage, and the answer is true
 * only when none was reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Diagnostics.Reporting;
using Emit.Generated;
using Sinks;

namespace CommandRunner
{
    internal class CommandExecutor
    {
        private readonly Binder binder;

        public CommandExecutor(Binder binder)
        {
            this.binder = binder;
        }

        public bool Execute()
        {
            DispatchQueue settings = binder.GetSettings();
            DiagnosticSink report = binder.GetReport();

            // Without -out the assembly is named after the first source file.
            string output = Path.GetFullPath(settings.OutputFile ?? Path.ChangeExtension(settings.SourceFiles[0], ".dll"));
            string fileName = Path.GetFileName(output);
            AssemblyName name = new AssemblyName(Path.GetFileNameWithoutExtension(output));
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.RunAndSave, Path.GetDirectoryName(output));
            ModuleBuilder moduleBuilder = assembly.DefineDynamicModule(name.Name, fileName);
            ModuleCompilation.EmitContext module = new ModuleCompilation.EmitContext(moduleBuilder, new AssemblyHandles.AssemblyHandle(assembly), report, settings);

            // The core library first: it fills the module's core types.
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver(module, settings.References);
            resolver.RegisterReferences(module);
            if (report.GetErrorCount() > 0)
            {
                return false;
            }

            Hashing.HashState state = new Hashing.HashState();
            foreach (string source in settings.SourceFiles)
            {
                Parse(source, module, report, state);
            }
            if (report.GetErrorCount() > 0)
            {
                return false;
            }
            return Build(module, assembly, output);
        }

        /// <summary>
        /// The stages after parsing: every type declared in the module's source files is defined,
        /// emitted and closed, and the assembly is saved at output.
        /// </summary>
        internal bool Build(ModuleCompilation.EmitContext module, AssemblyBuilder assembly, string output)
        {
            DispatchQueue settings = binder.GetSettings();
            DiagnosticSink report = binder.GetReport();
            List<ProxyTypeBase> types = new List<ProxyTypeBase>();
            CollectTypes(module, types);
            foreach (ProxyTypeBase type in types)
            {
                type.CreateContainer(module.GetModuleBuilder());
            }
            foreach (ProxyTypeBase type in types)
            {
                type.DefineContainer();
            }
            foreach (ProxyTypeBase type in types)
            {
                type.Define();
            }
            if (report.GetErrorCount() > 0)
            {
                return false;
            }
            // The documentation file, when the settings name one, once the members are defined
            // (its cross-references are looked up among them).
            if (settings.DocumentationFile != null)
            {
                new XmlBundling.XmlBundleWriter(module).WriteBundle(output, settings.DocumentationFile);
            }
            foreach (ProxyTypeBase type in types)
            {
                type.Emit();
            }
            if (report.GetErrorCount() > 0)
            {
                return false;
            }
            foreach (ProxyTypeBase type in types)
            {
                type.CloseContainer();
            }
            assembly.Save(Path.GetFileName(output));
            return report.GetErrorCount() == 0;
        }

        /// <summary>
        /// Reads one source file and parses it into a source file of the module; a file that
        /// can't be opened is reported (2001) and skipped.
        /// </summary>
        private void Parse(string path, ModuleCompilation.EmitContext module, DiagnosticSink report, Hashing.HashState state)
        {
            Stream input;
            try
            {
                input = File.OpenRead(path);
            }
            catch (IOException)
            {
                report.ReportGeneral(2001, "{0}", path);
                return;
            }
            catch (UnauthorizedAccessException)
            {
                report.ReportGeneral(2001, "{0}", path);
                return;
            }
            using (input)
            {
                BufferedReaders.BufferedStreamReader reader = new BufferedReaders.BufferedStreamReader(input, binder.GetSettings().Encoding, state.Symbols);
                DocumentTree.ResourceNode file = new DocumentTree.ResourceNode(module, path);
                module.AddMember(file);
                new Scripting.Runtime.StackMachine(reader, file, report, state).Run();
            }
        }

        /// <summary>
        /// The declared types under a container, each before the types nested in it.
        /// </summary>
        private static void CollectTypes(TypeContainers.ArrayType container, List<ProxyTypeBase> types)
        {
            foreach (TypeContainers.ArrayType child in container.GetChildren())
            {
                ProxyTypeBase type = child as ProxyTypeBase;
                if (type != null)
                {
                    types.Add(type);
                }
                CollectTypes(child, types);
            }
        }
    }
}
