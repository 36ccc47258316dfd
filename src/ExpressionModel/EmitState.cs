/*
 * What an expression node has become so far: not yet resolved, being resolved, or resolved into
 * a value, a variable, a type, a method group, a constant and so on, and later whether it has been
 * rewritten, visited or emitted. Nodes set it when they resolve; callers test it to decide what a
 * node can still be used as. Value is 2.
 */
namespace ExpressionModel
{
    public enum EmitState
    {
        Unresolved = 0,
        Pending = 1,
        Value = 2,
        Variable = 3,
        Type = 4,
        MethodGroup = 5,
        Constant = 6,
        NullValue = 7,
        Mem = 8,
        Deferred = 9,
        Resolving = 10,
        Resolved = 11,
        Bound = 12,
        Prepared = 13,
        Active = 14,
        Rewritten = 15,
        Visited = 16
    }
}
