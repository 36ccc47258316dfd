/*
 * The parser's node for a list of arguments applied to an expression: the list, the expression and the place the construct was written.
 * Its binding is not written yet: no file of the first commit holds it, so resolving it ends in
 * Expression2's default steps.
 */
namespace Scripting.Runtime
{
    internal class CallFrame : ExpressionModel.Expression2
    {
        private readonly Compilation.NodeList arguments;
        private readonly ExpressionModel.Expression2 operand;

        public CallFrame(Compilation.NodeList arguments, ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.arguments = arguments;
            this.operand = operand;
            this.location = location;
        }

        public Compilation.NodeList GetArguments()
        {
            return arguments;
        }

        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }
    }
}
