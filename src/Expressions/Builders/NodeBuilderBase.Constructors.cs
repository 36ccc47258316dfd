/*
 * Constructors of the named-value writer and the context binder of the node builders.
 */
using Ast;
using Resolution;
using ExpressionModel;
using ParameterDeclarations;

namespace Expressions.Builders
{
    public abstract partial class NodeBuilderBase
    {
        /// <summary>
        /// A clause of the query in block that brings the name of resolver into scope, over
        /// expression.
        /// </summary>
        protected NodeBuilderBase(Diagnostics.Reporting.ErrorReporter block, PathResolver resolver, Expression2 expression, Context.SourceLocation location)
            : base(block, expression, location)
        {
            Resolver = resolver;
        }

        private sealed partial class NamedValueWriter
        {
            /// <summary>
            /// The value is named after the resolver's key, at the resolver's pending location.
            /// </summary>
            public NamedValueWriter(Expression2 expression, PathResolver resolver) : base(expression, resolver.GetKeyName(), resolver.GetPendingResult())
            {
            }
        }

        private partial class ContextBinder
        {
            public ContextBinder(Argument argument)
            {
                this.argument = argument;
            }
        }
    }
}
namespace Collections.Nodes
{
    public partial class CollectionNode
    {
        /// <summary>
        /// A grouping clause of block, keyed by keySelector. A separate element selector (with the
        /// block it is bound in) is kept only when it differs from the key selector.
        /// </summary>
        public CollectionNode(Diagnostics.Reporting.ErrorReporter block, Expression2 elementSelector, Diagnostics.Reporting.ErrorReporter elementBlock, Expression2 keySelector, Context.SourceLocation location)
            : base(block, keySelector, location)
        {
            if (!elementSelector.Equals(keySelector))
            {
                child = elementSelector;
                reporter = elementBlock;
            }
        }
    }
}
