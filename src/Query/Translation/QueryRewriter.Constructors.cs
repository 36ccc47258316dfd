/*
 * The two forms of the resource statement: with declared variables (their ScopedRewriter) or with
 * a bare expression, which a ScopedRewriter without variable holds as its binding.
 */
namespace Query.Translation {
    using CodeModel;
    using Context;

    public partial class QueryRewriter {

        public QueryRewriter(ScopedRewriter rewriter, CodeNode body, SourceLocation location) {
            this.rewriter = rewriter;
            this.Inner = body;
            this.Target = location;
        }

        public QueryRewriter(ExpressionModel.Expression2 expression, CodeNode body, SourceLocation location) {
            this.rewriter = new ScopedRewriter((Syntax.ExpressionNode)null, (BindingNodes.BindingNode)null);
            this.rewriter.Binding(expression);
            this.Inner = body;
            this.Target = location;
        }
    }
}
