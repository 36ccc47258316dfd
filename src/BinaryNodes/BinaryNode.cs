/*
 * A name qualified by an alias, written alias::name. The name is looked up in the namespace that
 * the alias stands for; the default alias stands for the global namespace. It has no left side:
 * as a name or value it is the type or namespace found.
 */
using TypeArgumentLists;
using ConditionalNodes;
using Context;
using Lookup;
using Messages;
using MemberContexts;
using Syntax;
using NamespaceScopes;

namespace BinaryNodes
{
    public class BinaryNode : ConditionalNode
    {
        /// <summary>
        /// The alias of the global namespace.
        /// </summary>
        public static readonly string Default = StringTable.Get(6600);

        public static readonly string CCXpEu2T8c = Default;
        public static readonly string OperatorText = Default;

        private readonly string alias;
        private readonly int arity;

        public BinaryNode(string alias, string name, SourceLocation location) : base(null, name, location)
        {
            this.alias = alias;
        }

        public BinaryNode(string alias, string name, TypeGroup typeArguments, SourceLocation location) : base(null, name, typeArguments, location)
        {
            this.alias = alias;
            arity = typeArguments == null ? 0 : typeArguments.Count;
        }

        public BinaryNode(string alias, string name, int arity, SourceLocation location) : base(null, name, location)
        {
            this.alias = alias;
            this.arity = arity;
        }

        /// <summary>
        /// The default alias names the root namespace; any other alias is looked up as a name in
        /// the context and must stand for a namespace. The name is then looked up in it.
        /// </summary>
        public override ExpressionNode Simplify(VisitContext context, bool allowUnbound)
        {
            LookupScope scope;
            if (alias == Default)
            {
                scope = context.GetCursor().GetGlobalNamespace().GetNamespace(string.Empty, false);
            }
            else
            {
                NamespaceExpressions.BindingNode aliased = context.EvaluateQuery(alias, 0, BindingKind.Any, location) as NamespaceExpressions.BindingNode;
                scope = aliased == null ? null : aliased.Inner();
            }
            if (scope == null)
                return null;
            return scope.LookupTypeOrNamespace(context, Name(), arity, BindingKind.Any, location);
        }

        public override ExpressionModel.Expression2 Resolve(Data.Options.OptionSet options, ExpressionModel.Expression2.ExpressionFlags flags)
        {
            return Simplify(options, false);
        }
    }
}
