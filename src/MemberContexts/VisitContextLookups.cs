/*
 * The name lookup of a VisitContext under the name documentation references call it by: a
 * namespace or type (or member, by kind) found from the context, as EvaluateQuery finds it; and
 * the context's module (GetCursor) under the name a type group's check calls it by.
 */
namespace MemberContexts
{
    public static class VisitContextLookups
    {
        public static Syntax.ExpressionNode ResolvePage(this VisitContext context, string name, int arity, Lookup.BindingKind kind, Context.SourceLocation location)
        {
            return context.EvaluateQuery(name, arity, kind, location);
        }

        public static ModuleCompilation.EmitContext GetCompilationContext(this VisitContext context)
        {
            return context.GetCursor();
        }
    }
}
