/*
 * What code being bound sees around itself: the type and type parameters it sits in, the member
 * it belongs to, three state checks, the module context (GetCursor) and the name lookups that
 * start from it. OptionSet wraps one as Inner and forwards to it; type and scope wrappers
 * implement it for their own kind of owner.
 */
namespace MemberContexts
{
    public interface VisitContext
    {
        /// <summary>
        /// The type the code sits in, or null.
        /// </summary>
        ModelTypes.TypeInfo GetDocumentRange();

        /// <summary>
        /// The type parameters in scope, or null.
        /// </summary>
        TypeEmit.TypeParameterSet GetSourceSpan();

        /// <summary>
        /// The member the code belongs to, or null.
        /// </summary>
        MemberModel.CacheBackend GetStringTable();

        /// <summary>
        /// While true, uses of obsolete members are not reported.
        /// </summary>
        bool IsEmpty();

        bool IsClosed();

        bool IsFinalized();

        ModuleCompilation.EmitContext GetCursor();

        /// <summary>
        /// The owner's name as diagnostics show it.
        /// </summary>
        string GetName();

        MethodDispatch.CallContext LookupEntry(string a, int b);

        Syntax.ExpressionNode EvaluateQuery(string a, int b, Lookup.BindingKind c, Context.SourceLocation e);

        Syntax.ExpressionNode FindByName(string a);
    }
}
