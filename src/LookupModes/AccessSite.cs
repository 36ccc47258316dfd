/*
 * A name written in the source, alone or after a dot, possibly with type arguments: the form that
 * a member or type is looked up by, and that nameof takes. NameExpressions.NamedNode (the name
 * and its type arguments) derives from it, so simple names (ScopedResolver) and member accesses
 * (ConditionalNode) are both sites.
 */
using Syntax;

namespace LookupModes
{
    public abstract class AccessSite : ExpressionNode
    {
    }
}
