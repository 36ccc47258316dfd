/*
 * unchecked(e) as the parser builds it: the operand and the place it was written (the operand is
 * null where the parser recovered from a missing one). The operand resolves and emits with
 * overflow checking off: its constant folds wrap and its arithmetic and conversions emit
 * the opcodes that do not check. A constant operand is the result itself. It is checked(e)
 * (Conversions.ConversionNode) with the checking turned off.
 */
namespace Casts
{
    public class CastNode : Conversions.ConversionNode
    {
        public CastNode(ExpressionModel.Expression2 operand, Context.SourceLocation location)
            : base(operand, location)
        {
        }

        public override object AcceptVisitor(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        protected override bool IsChecked()
        {
            return false;
        }
    }
}
