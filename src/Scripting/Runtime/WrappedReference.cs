/*
 * The parser's statement built from an optional expression and the place it was written: the
 * throw statement (the return statement, ReturnStatements.EmitterBlockBase, is built from the
 * same two slots by the reductions beside it). It checks, analyses and emits as Throws.ThrowNode:
 * the value converted to the exception type and thrown, or a rethrow without one.
 */
namespace Scripting.Runtime
{
    internal class WrappedReference : Throws.ThrowNode
    {
        public WrappedReference(ExpressionModel.Expression2 operand, Context.SourceLocation location) : base(operand, location)
        {
        }
    }
}
