/*
 * Holds the expression that supplies a constant field's value and resolves it at most once,
 * replacing the stored expression with its resolved form.
 */
using System.Runtime.CompilerServices;
using ExpressionModel;
using Data.Options;
using Dynamic.Conversion;
using ModelFields;

namespace ConstantFields
{
    internal partial class ValueHolder : CallbackHandle
    {
        private Expression2 expression;

        public Expression2 Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return expression;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValueNode Resolve(OptionSet options)
        {
            if (expression.NODyITWjuS != EmitState.Resolved)
            {
                expression = expression.TSpy9abYHL(options);
            }
            // The cast throws if resolution produces anything other than a ValueNode.
            return (ValueNode)(object)expression;
        }
    }
}
