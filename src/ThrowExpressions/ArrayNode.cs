/*
 * The throw expression (throw e in an expression: the branch of a conditional, the right side of
 * ??) as the parser builds it: the thrown expression and the place it was written. The value is
 * resolved and converted to the exception type, as the throw statement (Throws.ThrowNode) does;
 * emitting writes it and throw. Its type is the compiler's throw-expression type
 * (Descriptors.TypeDescriptor.Nonary), which converts to any type, so the expression it stands
 * in decides the type; control never goes on after it.
 */
using Data.Options;
using ILWriting;

namespace ThrowExpressions
{
    public class ArrayNode : global::ExpressionModel.Expression2
    {
        private ExpressionModel.Expression2 operand;

        public ArrayNode(ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            this.location = location;
        }

        /// <summary>
        /// The expression the node applies to; null where the parser recovered from a missing one.
        /// </summary>
        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        protected override ExpressionModel.Expression2 ResolveNode(OptionSet options)
        {
            if (operand == null)
            {
                return null;
            }
            operand = operand.Resolve(options);
            if (operand == null)
            {
                return null;
            }
            ModelTypes.TypeInfo exceptionType = options.GetSelection().StageNodeAe;
            if (exceptionType != null && !ReferenceEquals(operand.Type, exceptionType))
            {
                operand = BindingSupport.ExpressionBuilder.Convert(options, operand, exceptionType, location);
            }
            if (operand == null)
            {
                return null;
            }
            type = Descriptors.TypeDescriptor.Nonary;
            return this;
        }

        public override void WriteIL(ILWriter writer)
        {
            operand.Emit(writer);
            writer.Emit(System.Reflection.Emit.OpCodes.Throw);
        }

        public override void EmitDiscard(ILWriter writer)
        {
            WriteIL(writer);
        }

        protected override void CopyTo(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            if (operand != null)
            {
                ((ArrayNode)target).operand = operand.Clone(context);
            }
        }
    }
}
