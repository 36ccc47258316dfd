/*
 * The name lookup of a VisitContext under the name documentation references call it by: a
 * namespace or type (or member, by kind) found from the context, as EvaluateQuery finds it.
 */
namespace Reflection2
{
    public static class VisitContextLookups
    {
        public static Syntax.ExpressionNode ResolvePage(this VisitContext context, string name, int arity, Lookup.BindingKind kind, Context.SourceLocation location)
        {
            return context.EvaluateQuery(name, arity, kind, location);
        }
    }
}
