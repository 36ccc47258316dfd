/*
 * A compound assignment (x op= y) as the parser builds it: an assignment to the target of the
 * binary operation of the target and the value, so it resolves and emits as the assignment
 * (Statements.Statement) of that BinaryExpression. The target is resolved once, as the receiver of
 * the value, and the operation reads that same node; the store is a compound one, which keeps the
 * target's instance and indexes for that read, so they are evaluated once. The result of the
 * operation is converted to the target's type explicitly (byte b; b += 1). The visitor
 * (App.Visitors.NodeVisitor) has a handler for it.
 */
using Data.Options;
using ExpressionRewriting;
using ExpressionModel;

namespace Arithmetic
{
    public class ArithmeticNode : global::Statements.Statement
    {
        private readonly BinaryExpression.BinaryOperator op;

        private Expression2 value;

        public ArithmeticNode(BinaryExpression.BinaryOperator op, Expression2 target, Expression2 value) : base(target, new BinaryExpression(op, target, value), target.GetLocation())
        {
            this.op = op;
            this.value = value;
        }

        public BinaryExpression.BinaryOperator GetOperator()
        {
            return op;
        }

        protected override Expression2 ReplaceSymbol(OptionSet options)
        {
            value = value.Resolve(options);
            if (value == null)
                return null;
            Expression2 target = Component.Assign(options, value);
            if (target == null)
                return null;
            Component = target;
            // The operation reads the resolved target as it stands.
            if (target.State == EmitState.Unresolved)
                target.State = EmitState.Resolved;
            Expression2 source = new BinaryExpression(op, target, value).Resolve(options);
            if (source == null)
                return null;
            Type = target.Type;
            State = EmitState.Value;
            Inner = ReferenceEquals(source.Type, target.Type) ? source : BindingSupport.ExpressionBuilder.EmitConversion(options, source, target.Type, source.GetLocation());
            return Inner == null ? null : this;
        }

        protected override bool IsCompound()
        {
            return true;
        }
    }
}
