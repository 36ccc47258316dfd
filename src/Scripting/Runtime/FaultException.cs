/*
 * The parser's node for a construct built from one expression, from a list of expressions, or from its place alone (the forms the reductions give it).
 * Its binding is not written yet: no file of the first commit holds it, so resolving it ends in
 * Expression2's default steps.
 */
namespace Scripting.Runtime
{
    internal class FaultException : ExpressionModel.Expression2
    {
        private readonly ExpressionModel.Expression2 operand;
        private readonly System.Collections.Generic.List<ExpressionModel.Expression2> items;

        public FaultException(ExpressionModel.Expression2 operand)
        {
            this.operand = operand;
            if (operand != null)
            {
                location = operand.GetLocation();
            }
        }

        public FaultException(System.Collections.Generic.List<ExpressionModel.Expression2> items, Context.SourceLocation location)
        {
            this.items = items;
            this.location = location;
        }

        public FaultException(Context.SourceLocation location)
        {
            this.location = location;
        }

        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        public System.Collections.Generic.List<ExpressionModel.Expression2> GetItems()
        {
            return items;
        }
    }
}
