/*
 * goto case value; as the parser builds it: the case value and the place it was written. Checking
 * takes the enclosing switch (153 outside one), resolves the value to a constant (150 when it is
 * not one) converted to the switch's type, and has the switch find the section label of that value
 * once all its labels have registered (159 when there is none); emitting jumps to that label
 * (leave out of a protected region). Control never goes on after it.
 */
using System.Reflection.Emit;
using CodeModel;
using ILWriting;
using Dynamic.Conversion;
using TreeCloning;
using Reachability;
using Visitation;

namespace UnaryExpressions
{
    public class UnaryExpression : Conditionals.BranchStatement
    {
        private ExpressionModel.Expression2 operand;

        private ValueNode value;

        private LabelRewriting.LabelStatement label;

        public UnaryExpression(ExpressionModel.Expression2 operand, Context.SourceLocation location)
        {
            this.operand = operand;
            Target = location;
        }

        /// <summary>
        /// The expression the node applies to; null where the parser recovered from a missing one.
        /// </summary>
        public ExpressionModel.Expression2 GetOperand()
        {
            return operand;
        }

        protected override bool CanRun()
        {
            return true;
        }

        protected override bool Condition(EmitContext context)
        {
            Emitting.IEmitState owner = context.GetEmitState();
            if (owner == null)
            {
                context.GetSiblingCursor().Error(153, Target, "");
                return false;
            }
            if (operand == null)
            {
                return false;
            }
            ExpressionModel.Expression2 resolved = operand.Resolve(context);
            if (resolved == null)
            {
                return false;
            }
            ValueNode constant = resolved as ValueNode;
            if (constant == null)
            {
                context.GetSiblingCursor().Error(150, resolved.GetLocation(), "");
                return false;
            }
            value = constant.GetOrCreateConversion(context, owner.TargetType);
            if (value == null)
            {
                return false;
            }
            owner.AddJump(this);
            return true;
        }

        /// <summary>
        /// Finds the section label of the value in the switch, whose labels have all registered.
        /// </summary>
        public bool FindLabel(EmitContext context, Emitting.IEmitState owner)
        {
            label = owner.FindLabel(value);
            if (label == null)
            {
                context.GetSiblingCursor().Error(159, Target, "{0}", value.FormatValue());
                return false;
            }
            return true;
        }

        protected override void EmitBody(ILWriter writer)
        {
            writer.Emit(Enabled ? OpCodes.Leave : OpCodes.Br, label.GetOrDefineLabel(writer));
        }

        public override ExpressionNode Transform(ExpressionNode state)
        {
            base.Transform(state);
            return ExpressionNode.CreateEmpty();
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            UnaryExpression copy = (UnaryExpression)target;
            if (operand != null)
            {
                copy.operand = operand.Clone(cloneContext);
            }
            copy.label = null;
        }

        public override object Accept(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
