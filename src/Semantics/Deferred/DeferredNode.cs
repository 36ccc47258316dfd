/*
 * A value that is only known when the expression is resolved: a subclass finds its target then,
 * and the node resolves to whatever that target resolves to.
 */
using Data.Options;
using ExpressionModel;

namespace Semantics.Deferred
{
    public abstract class DeferredNode : Expression2
    {
        /// <summary>
        /// Set by the subclass before the base resolution reads it.
        /// </summary>
        protected Expression2 Target;

        protected override Expression2 ResolveNode(OptionSet options)
        {
            if (Target == null)
                return null;
            return Target.Resolve(options);
        }
    }
}
