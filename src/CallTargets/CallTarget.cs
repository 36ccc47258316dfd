/*
 * The node kind for a condition as the parser builds it (the test of an if, while, do, for or
 * conditional expression): the expression tested. It resolves to that expression made a bool: the
 * expression itself when it is one, else its implicit conversion to bool (a failure is reported).
 * The visitor (App.Visitors.NodeVisitor) has a handler for it.
 */
namespace CallTargets
{
    public class CallTarget : global::ExpressionModel.Expression2
    {
        private readonly ExpressionModel.Expression2 target;

        public CallTarget(ExpressionModel.Expression2 target)
        {
            this.target = target;
            if (target != null)
            {
                location = target.GetLocation();
            }
        }

        public ExpressionModel.Expression2 GetTarget()
        {
            return target;
        }

        protected override ExpressionModel.Expression2 ReplaceSymbol(Data.Options.OptionSet options)
        {
            ExpressionModel.Expression2 condition = target.Resolve(options);
            if (condition == null)
            {
                return null;
            }
            ModelTypes.TypeInfo boolType = options.GetSelection().Boolean;
            if (ReferenceEquals(condition.Type, boolType))
            {
                return condition;
            }
            return BindingSupport.ExpressionBuilder.Convert(options, condition, boolType, condition.GetLocation());
        }
    }
}
