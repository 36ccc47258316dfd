/*
 * The default value of a type, default(T): the type expression is resolved and the result is the
 * zero value of that type.
 */
using Context;
using ExpressionModel;

namespace DefaultValueExpressions
{
    public class ChainedResolver : Expression2
    {
        private readonly Expression2 typeExpression;

        public ChainedResolver(Expression2 typeExpression, SourceLocation location)
        {
            this.typeExpression = typeExpression;
            this.location = location;
        }

        /// <summary>
        /// The type expression as a type; the result is that type's zero constant (a primitive or
        /// enum) or its typed null, resolved. Null when the type does not resolve.
        /// </summary>
        protected override Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            ModelTypes.TypeInfo type = typeExpression.ResolveAsType(options, false);
            if (type == null)
            {
                return null;
            }
            return (CodeWrapping.CallEmitter.WrapValue(type, location) ?? NodeFactory.Create(type, location)).Resolve(options);
        }
    }
}
