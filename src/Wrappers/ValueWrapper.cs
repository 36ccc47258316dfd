/*
 * An expression used as a statement: it runs the expression for its effects and leaves no value.
 * Flow analysis passes through the expression, and control always continues after it.
 */
using CodeModel;
using Context;
using ILWriting;
using TreeCloning;
using FlowAnalysis;

namespace Wrappers
{
    public class ValueWrapper : CodeNode
    {
        private ExpressionModel.Expression2 expression;

        public ValueWrapper(StatementExpressions.BaseHandler expression)
        {
            this.expression = expression;
            Target = expression.GetLocation();
        }

        public ValueWrapper(StatementExpressions.BaseHandler expression, SourceLocation location)
        {
            this.expression = expression;
            Target = location;
        }

        /// <summary>
        /// Resolves the expression; false when it does not resolve.
        /// </summary>
        public override bool CanApply(Visitation.EmitContext emitContext)
        {
            expression = expression.Resolve(emitContext);
            return expression != null;
        }

        protected override void EmitBody(ILWriter writer)
        {
            StatementExpressions.BaseHandler statement = expression as StatementExpressions.BaseHandler;
            if (statement != null)
            {
                statement.EmitStatement(writer);
                return;
            }
            expression.VisitVoid(writer);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            ((ValueWrapper)target).expression = expression.Clone(cloneContext);
        }

        protected override bool TryMatch(CanHandleContext matchContext)
        {
            expression.RewriteBinary(matchContext);
            return false;
        }
    }
}
