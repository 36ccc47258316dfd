/*
 * Constructor of a type expression with a specifier chain (T[], T*, T?): the element type
 * expression and the chain, located where the chain was written.
 */
namespace Text.Rewriting {
    public partial class BlockRewriter {
        public BlockRewriter(Syntax.ExpressionNode expression, Text.Chaining.Fragment specifier) {
            this.expression = expression;
            this.specifier = specifier;
            location = specifier.Origin;
        }
    }
}
