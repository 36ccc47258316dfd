/*
 * The compilation as the declarations in it see it: the diagnostic sink errors and warnings go
 * to, the well-known core types and the compiler settings. Metadata3.EmitContext, the module
 * being compiled, is the one concrete kind.
 */
using Metadata3;

namespace Collections2
{
    public abstract class Binder : ApJBE7dUI6rwduyLZNQ.ArrayType
    {
        private readonly Sinks.DiagnosticSink sink;
        private readonly CoreTypes coreTypes = new Pipeline.Stages.PipelineStage();
        private readonly CompilerSettings settings = new CompilerSettings();

        protected Binder(Sinks.DiagnosticSink sink)
        {
            this.sink = sink;
            diagnostics = sink;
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

        public CompilerSettings rt1nCyjQKH()
        {
            return settings;
        }
    }
}
