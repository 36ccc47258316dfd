/*
 * A call: a target expression and its argument list, also usable as a statement. Resolving it resolves the target; a method
 * group picks its overload against the arguments, and a dynamic target gives a dynamic call.
 */
using Compilation;
using Data.Options;
using Trees2;

namespace Bindings
{
    public class BindingNode : Visitors2.BaseHandler
    {
        /// <summary>
        /// The expression being called, as written.
        /// </summary>
        protected Expression2 target;

        /// <summary>
        /// The arguments; overload resolution may replace the list.
        /// </summary>
        protected NodeList cqYQno7o0E;

        /// <summary>
        /// The method group the target resolved to; null until then.
        /// </summary>
        protected Expressions2.ExpressionNode kKBQqJKq39;

        public BindingNode(Expression2 target, NodeList arguments)
        {
            this.target = target;
            cqYQno7o0E = arguments;
            location = target == null ? location : target.GetLocation();
        }

        /// <summary>
        /// Picks the overload of the method group for the arguments.
        /// </summary>
        protected virtual Expressions2.ExpressionNode hUAaqC2RF6k(OptionSet options)
        {
            return kKBQqJKq39.RewriteNode(options, ref cqYQno7o0E, null, kQ6lLEiph6qBvDDEKMl.CollectionNode.ePeMW9i0K3nAgA4cRgk.None);
        }

        /// <summary>
        /// Builds the call when the target is dynamic. This console binds calls statically only, so
        /// a dynamic target cannot be called here; subclasses report their own error instead.
        /// </summary>
        protected virtual Expression2 NhRaqjhvliq(OptionSet options, Expression2 resolvedTarget)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The expression tree of a call of method on instance (null for a static method) with the
        /// arguments.
        /// </summary>
        public static System.Linq.Expressions.Expression Build(Flags.BitFlags flags, Expression2 instance, Metadata2.AttributeBuilderSource method, NodeList arguments)
        {
            System.Linq.Expressions.Expression instanceExpression = instance == null ? null : instance.MakeExpression(flags);
            return System.Linq.Expressions.Expression.Call(instanceExpression, method.GetMethodInfo(), NodeList.ToExpressionArray(arguments, flags));
        }

        /// <summary>
        /// An accessor or operator may not be called by name: such a method gets error 571 and
        /// the result is true; any other method passes with false.
        /// </summary>
        public static bool CheckSpecialMethod(OptionSet options, Metadata2.AttributeBuilderSource method, Context.SourceLocation location)
        {
            if (!method.IsAccessor())
                return false;
            options.GetSiblingCursor().Error(571, location, "{0}", method.GetName());
            return true;
        }
    }
}
