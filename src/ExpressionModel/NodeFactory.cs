/*
 * Builds the stand-in nodes the rewriters put where a value is missing: the null of a reference
 * or nullable type (a LogWriterBase, the typed null), the default of a node's type, and the
 * result of an operator that cannot be applied.
 */
using Context;
using Data.Options;
using ModelTypes;

namespace ExpressionModel
{
    public static class NodeFactory
    {
        /// <summary>
        /// The null constant of type (a reference or nullable type), at location.
        /// </summary>
        public static Dynamic.Conversion.ValueNode Create(object type, SourceLocation location)
        {
            return new NullLiterals.LogWriterBase((TypeInfo)type, location);
        }

        /// <summary>
        /// The default value of node's type in node's place: the typed null.
        /// </summary>
        public static Expression2 CreateDefault(OptionSet options, Expression2 node)
        {
            return Create(node.Type, node.GetLocation());
        }

        /// <summary>
        /// No node: the rewrite of an operator that cannot be applied to node fails here, after
        /// the operator error has been reported at node.
        /// </summary>
        public static Expression2 CreateError(OptionSet options, Expression2 node)
        {
            options.GetSiblingCursor().Error(19, node.GetLocation(), "{0}", node.GetTypeName());
            return null;
        }
    }
}
