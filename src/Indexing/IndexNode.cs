/*
 * A plain assignment, target = source: the source is converted to the type of the target and
 * stored in it, and the assignment has the stored value.
 */
using Context;
using Statements;
using ExpressionModel;

namespace Indexing
{
    public class IndexNode : Statement
    {
        public IndexNode(Expression2 target, Expression2 source, SourceLocation location) : base(target, source, location)
        {
        }

        /// <summary>
        /// The assignment written where its target stands.
        /// </summary>
        public IndexNode(Expression2 target, Expression2 source) : this(target, source, target.GetLocation())
        {
        }
    }
}
