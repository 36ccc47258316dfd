/*
 * The base of nodes that stand for another expression and work through it (an interpolation
 * placeholder, a deferred call target): it keeps the wrapped expression (wrappedExpression, handed out by
 * GetWrappedExpression()) and its location, and a clone gets its own copy of the wrapped expression.
 * Resolving resolves the wrapped expression and takes its type and state (ResolveDeferred, the
 * step the subclasses extend); emitting emits it (EmitDeferred); its expression-tree form is the
 * wrapped expression's.
 */
using TreeCloning;
using ExpressionModel;

namespace ForwardingExpressions
{
    public abstract class ForwardingExpression : Expression2
    {
        protected Expression2 wrappedExpression;

        protected ForwardingExpression(Expression2 expression)
        {
            wrappedExpression = expression;
            location = expression.GetLocation();
        }

        public Expression2 GetWrappedExpression()
        {
            return wrappedExpression;
        }

        protected override Expression2 ParseTemplate(Data.Options.OptionSet options)
        {
            return ResolveDeferred(options);
        }

        protected virtual Expression2 ResolveDeferred(Data.Options.OptionSet options)
        {
            wrappedExpression = wrappedExpression.Resolve(options);
            if (wrappedExpression == null)
            {
                return null;
            }
            type = wrappedExpression.Type;
            NODyITWjuS = wrappedExpression.NODyITWjuS;
            return this;
        }

        public override void Emit(ILWriting.ILWriter writer)
        {
            EmitDeferred(writer);
        }

        public virtual void EmitDeferred(ILWriting.ILWriter writer)
        {
            wrappedExpression.Emit(writer);
        }

        public override Expression2 VisitCallSite(Data.Options.OptionSet options)
        {
            return wrappedExpression.VisitCallSite(options);
        }

        public override bool IsNullLiteral()
        {
            return wrappedExpression.IsNullLiteral();
        }

        protected override void TransformChildren(CloneContext context, Expression2 target)
        {
            Transform(context, target);
        }

        protected virtual void Transform(CloneContext context, Expression2 target)
        {
            ((ForwardingExpression)target).wrappedExpression = wrappedExpression.QYLa6n1wXyt(context);
        }
    }
}
