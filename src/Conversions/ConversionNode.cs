/*
 * checked(e) as the parser builds it: the operand and the place it was written (the operand is
 * null where the parser recovered from a missing one). The operand resolves and emits with
 * overflow checking on: its constant folds are checked and its arithmetic and conversions emit
 * their overflow-checking opcodes. A constant operand is the result itself.
 */
using Data.Options;
using ILWriting;

namespace Conversions
{
    public class ConversionNode : global::ExpressionModel.Expression2
    {
        private ExpressionModel.Expression2 operand;

        public ConversionNode(ExpressionModel.Expression2 operand, Context.SourceLocation location)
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

        public override object AcceptVisitor(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Whether the operand is checked: true here, false for unchecked(e) (Casts.CastNode).
        /// </summary>
        protected virtual bool IsChecked()
        {
            return true;
        }

        protected override ExpressionModel.Expression2 ResolveNode(OptionSet options)
        {
            if (operand == null)
            {
                return null;
            }
            // Retained is the bit the constant folds (ValueNode.ConvertChecked) read.
            using (options.EnterScope(OptionSet.OptionFlags.Checked | OptionSet.OptionFlags.Retained, IsChecked()))
            {
                operand = operand.Resolve(options);
            }
            if (operand == null || operand is Dynamic.Conversion.ValueNode)
            {
                return operand;
            }
            type = operand.Type;
            return this;
        }

        public override void WriteIL(ILWriter writer)
        {
            using (writer.ApplyFlag(Flags.BitFlags.EmitFlag.Checked, IsChecked()))
            {
                operand.Emit(writer);
            }
        }

        public override void EmitDiscard(ILWriter writer)
        {
            using (writer.ApplyFlag(Flags.BitFlags.EmitFlag.Checked, IsChecked()))
            {
                operand.EmitDiscard(writer);
            }
        }

        public override void EmitChildren(ILWriter writer, System.Reflection.Emit.Label label, bool onTrue)
        {
            using (writer.ApplyFlag(Flags.BitFlags.EmitFlag.Checked, IsChecked()))
            {
                operand.EmitBranch(writer, label, onTrue);
            }
        }

        protected override void CopyTo(TreeCloning.CloneContext context, ExpressionModel.Expression2 target)
        {
            if (operand != null)
            {
                ((ConversionNode)target).operand = operand.Clone(context);
            }
        }
    }
}
