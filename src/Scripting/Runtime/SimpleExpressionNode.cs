/*
 * The parser's node for __makeref(e) (the rule after __refvalue and __reftype): the expression and
 * the place the construct was written. The expression must be a variable, whose address is made a
 * System.TypedReference with its type (mkrefany); any other expression is reported (131).
 */
namespace Scripting.Runtime
{
    internal class SimpleExpressionNode : ExpressionModel.Expression2
    {
        private readonly ExpressionModel.Expression2 operand;

        public SimpleExpressionNode(ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            this.location = location;
        }

        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        private ExpressionModel.Expression2 variable;

        protected override ExpressionModel.Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            if (operand == null)
            {
                return null;
            }
            variable = operand.Resolve(options);
            if (variable == null)
            {
                return null;
            }
            if (!(variable is AddressableValues.BoxingSite))
            {
                options.GetSiblingCursor().Error(131, location, "{0}", variable.Describe());
                return null;
            }
            type = NamedNode.TypedReferenceType(options, location);
            if (type == null)
            {
                return null;
            }
            state = ExpressionModel.EmitState.Value;
            return this;
        }

        // The variable's address, made a typed reference.
        public override void Emit(ILWriting.ILWriter writer)
        {
            ((AddressableValues.BoxingSite)variable).EmitWithTarget(writer, VarianceAndAddressFlags.EmitFlags.Address);
            writer.Emit(System.Reflection.Emit.OpCodes.Mkrefany, variable.Type);
        }
    }
}
