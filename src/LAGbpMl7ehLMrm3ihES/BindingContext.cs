/*
 * Anything a type or member lookup can run in (a type being declared, a scope, the module):
 * it gives the compilation context (GetCompilationContext) that owns the lookup.
 */
namespace LAGbpMl7ehLMrm3ihES
{
    public interface BindingContext
    {
        ModuleCompilation.EmitContext GetCompilationContext();
    }
}
