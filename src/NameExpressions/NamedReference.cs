/*
 * A name written in source, optionally with type arguments (a scope) or just their count: the
 * base of the resolvers that look such a name up as a value or against a target expression.
 */
namespace NameExpressions
{
    public abstract class NamedReference : NamedNode
    {
        /// <summary>
        /// Arity given without a scope; a scope's own count takes precedence.
        /// </summary>
        private readonly int count;

        protected NamedReference(string name, Context.SourceLocation location)
        {
            base.Name = name;
            this.location = location;
        }

        protected NamedReference(string name, TypeArgumentLists.TypeGroup scope, Context.SourceLocation location)
            : this(name, location)
        {
            this.scope = scope;
        }

        protected NamedReference(string name, int count, Context.SourceLocation location)
            : this(name, location)
        {
            this.count = count;
        }

        public new string Name()
        {
            return base.Name;
        }

        public new int Count()
        {
            return scope != null ? base.Count : count;
        }

        /// <summary>
        /// Resolves the name on its own, as a value (the step Resolve reaches).
        /// </summary>
        protected override ExpressionModel.Expression2 ResolveValue(Data.Options.OptionSet options)
        {
            return Resolve(options, default(ExpressionModel.Expression2.ExpressionFlags));
        }

        /// <summary>
        /// Resolves the name as a member of target; without a target, as a value.
        /// </summary>
        public virtual ExpressionModel.Expression2 ResolveAgainst(Data.Options.OptionSet options, ExpressionModel.Expression2 target)
        {
            return ResolveValue(options);
        }

        /// <summary>
        /// As the target of an assignment (the last step of Assign): resolved against the value.
        /// </summary>
        public override ExpressionModel.Expression2 Rewrite(Data.Options.OptionSet options, ExpressionModel.Expression2 value)
        {
            return ResolveAgainst(options, value);
        }
    }
}
