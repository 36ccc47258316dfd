/*
 * The base of nodes that stand for another expression and work through it (an interpolation
 * placeholder, a deferred call target): it keeps the wrapped expression (Qs2frgl8h5, handed out by
 * giDf5CNhND()) and its location, and a clone gets its own copy of the wrapped expression.
 */
using LfCKQxlS38jLdna0WE4;
using Trees2;

namespace zKMewuijJm6wTtcb1wB
{
    public abstract class Pya1ACidUhmViEW0WpR : Expression2
    {
        protected Expression2 Qs2frgl8h5;

        protected Pya1ACidUhmViEW0WpR(Expression2 expression)
        {
            Qs2frgl8h5 = expression;
            location = expression.GetLocation();
        }

        public Expression2 giDf5CNhND()
        {
            return Qs2frgl8h5;
        }

        protected override void TransformChildren(CloneContext context, Expression2 target)
        {
            Transform(context, target);
        }

        protected virtual void Transform(CloneContext context, Expression2 target)
        {
            ((Pya1ACidUhmViEW0WpR)target).Qs2frgl8h5 = Qs2frgl8h5.QYLa6n1wXyt(context);
        }
    }
}
