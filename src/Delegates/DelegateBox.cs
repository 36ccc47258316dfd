/*
 * An expression written as a statement that is not one of the expressions a statement may be (an
 * assignment, a call, an increment or decrement, an await or an object creation), as the parser
 * builds it: the expression, or null when the value was neither a handler nor an expression.
 * Checking resolves the expression, so that its own errors are reported, and then reports that it
 * cannot stand as a statement; nothing is emitted for it.
 */
using CodeModel;
using ILWriting;
using TreeCloning;
using FlowAnalysis;

namespace Delegates
{
    public class DelegateBox : CodeNode
    {
        private ExpressionModel.Expression2 expression;

        public DelegateBox(ExpressionModel.Expression2 expression)
        {
            this.expression = expression;
            if (expression != null)
            {
                Target = expression.GetLocation();
            }
        }

        public ExpressionModel.Expression2 GetExpression()
        {
            return expression;
        }

        public override bool CanApply(Visitation.EmitContext context)
        {
            if (expression == null)
            {
                return false;
            }
            expression = expression.Resolve(context);
            if (expression == null)
            {
                return false;
            }
            context.GetSiblingCursor().Error(201, Target, "");
            return false;
        }

        protected override bool TryMatch(CanHandleContext matchContext)
        {
            return false;
        }

        protected override void EmitBody(ILWriter writer)
        {
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            if (expression != null)
            {
                ((DelegateBox)target).expression = expression.Clone(cloneContext);
            }
        }

        public override object Accept(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
