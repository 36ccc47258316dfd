/*
 * A local declared inside an argument list (an out variable declaration). It refers to the local it
 * declares; the argument list records these so that a later use of the same local in the list can
 * be reported.
 */
using BindingNodes;
using Context;
using ExpressionModel;

namespace Scanning
{
    public class ScanResult : Expression2
    {
        private readonly BindingNode binding;

        public ScanResult(BindingNode binding, SourceLocation location)
        {
            this.binding = binding;
            this.location = location;
        }

        public BindingNode GetBinding()
        {
            return binding;
        }

        private readonly Syntax.ExpressionNode typeExpression;

        /// <summary>
        /// The declaration as the parser builds it: the type written (var included) and the local.
        /// </summary>
        public ScanResult(Syntax.ExpressionNode typeExpression, BindingNode binding) : this(binding, binding.GetLocation())
        {
            this.typeExpression = typeExpression;
        }

        /// <summary>
        /// The type written for the local.
        /// </summary>
        public Syntax.ExpressionNode GetTypeExpression()
        {
            return typeExpression;
        }
    }
}
