/*
 * The compilation as the declarations in it see it: the diagnostic sink errors and warnings go
 * to, the well-known core types and the compiler settings. ModuleCompilation.EmitContext, the module
 * being compiled, is the one concrete kind.
 */
using ModuleCompilation;

namespace CompilationContexts
{
    public abstract class Binder : TypeContainers.ArrayType
    {
        private readonly Sinks.DiagnosticSink sink;
        private readonly CoreTypes coreTypes = new Pipeline.Stages.PipelineStage();
        private readonly Diagnostics.Reporting.DispatchQueue settings;

        protected Binder(Sinks.DiagnosticSink sink) : this(sink, new Diagnostics.Reporting.DispatchQueue())
        {
        }

        /// <summary>
        /// A compilation run with the settings the compile command read from its arguments.
        /// </summary>
        protected Binder(Sinks.DiagnosticSink sink, Diagnostics.Reporting.DispatchQueue settings)
        {
            this.sink = sink;
            diagnostics = sink;
            this.settings = settings;
        }

        public Sinks.DiagnosticSink O2unWMou62()
        {
            return sink;
        }

        public Sinks.DiagnosticSink GetReport()
        {
            return sink;
        }

        public CoreTypes G7lnXCPPq9()
        {
            return coreTypes;
        }

        public CoreTypes GetCoreTypes()
        {
            return coreTypes;
        }

        public Diagnostics.Reporting.DispatchQueue GetCompilerSettings()
        {
            return settings;
        }

        public CoreTypes GetBuiltins()
        {
            return G7lnXCPPq9();
        }
    }
}
