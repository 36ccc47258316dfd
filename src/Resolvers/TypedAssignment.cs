/*
 * A member access written after a null-conditional operator (left?.Name, with optional type
 * arguments): a member access whose receiver is tested for null, so it carries a conditional
 * access.
 */
namespace Resolvers
{
    public class TypedAssignment : ConditionalNodes.ConditionalNode
    {
        public TypedAssignment(ExpressionModel.Expression2 left, string name, TypeArgumentLists.TypeGroup typeArguments, Context.SourceLocation location)
            : base(left, name, typeArguments, location)
        {
        }

        public override bool HasChainedNode()
        {
            return true;
        }
    }
}
