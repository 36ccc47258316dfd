/*
 * The null-coalescing expression (a ?? b) as the parser builds it from its two operands. A left
 * operand of nullable type gives its value when it has one (typed as its underlying type when the
 * right operand converts to that, else as the nullable type); a left operand of reference type
 * gives itself unless it is null, typed as the left type when the right operand converts to it,
 * else as the right type the left converts to. Any other pair is reported (19). The visitor
 * (App.Visitors.NodeVisitor) has a handler for it.
 */
namespace CallExpressions
{
    public class CallExpression : global::ExpressionModel.Expression2
    {
        private readonly ExpressionModel.Expression2 target;
        private readonly ExpressionModel.Expression2 argument;

        public CallExpression(ExpressionModel.Expression2 target, ExpressionModel.Expression2 argument)
        {
            this.target = target;
            this.argument = argument;
            if (target != null)
            {
                location = target.GetLocation();
            }
        }

        public ExpressionModel.Expression2 GetTarget()
        {
            return target;
        }

        public ExpressionModel.Expression2 GetArgument()
        {
            return argument;
        }

        private ExpressionModel.Expression2 left;
        private ExpressionModel.Expression2 right;

        // The nullable left operand kept in a temporary, tested and read (null for a reference type).
        private ExpressionWrappers.ExpressionWrapper unwrapped;

        protected override ExpressionModel.Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            left = target.Resolve(options);
            right = argument.Resolve(options);
            if (left == null || right == null)
            {
                return null;
            }
            ModelTypes.TypeInfo leftType = left.Type;
            ExpressionModel.Expression2 converted;
            if (leftType != null && leftType.IsNullableType())
            {
                ModelTypes.TypeInfo underlying = leftType.GetTypeArguments()[0];
                unwrapped = ExpressionWrappers.ExpressionWrapper.Create(left, true);
                converted = BindingSupport.ExpressionBuilder.Resolve(options, right, underlying, location);
                type = underlying;
                if (converted == null)
                {
                    converted = BindingSupport.ExpressionBuilder.Resolve(options, right, leftType, location);
                    type = leftType;
                }
                if (converted != null)
                {
                    right = converted;
                    state = ExpressionModel.EmitState.Value;
                    return this;
                }
            }
            else if (leftType == null || !leftType.IsValueType())
            {
                converted = leftType == null ? null : BindingSupport.ExpressionBuilder.Resolve(options, right, leftType, location);
                if (converted != null)
                {
                    right = converted;
                    type = leftType;
                    state = ExpressionModel.EmitState.Value;
                    return this;
                }
                converted = BindingSupport.ExpressionBuilder.Resolve(options, left, right.Type, location);
                if (converted != null)
                {
                    left = converted;
                    type = right.Type;
                    state = ExpressionModel.EmitState.Value;
                    return this;
                }
            }
            options.GetSiblingCursor().Error(19, location, "{0} {1}", leftType == null ? left.Describe() : leftType.GetName(), right.Type == null ? right.Describe() : right.Type.GetName());
            return null;
        }

        public override void Emit(ILWriting.ILWriter writer)
        {
            System.Reflection.Emit.Label end = writer.DefineLabel();
            if (unwrapped == null)
            {
                left.Emit(writer);
                writer.Emit(System.Reflection.Emit.OpCodes.Dup);
                writer.Emit(System.Reflection.Emit.OpCodes.Brtrue, end);
                writer.Emit(System.Reflection.Emit.OpCodes.Pop);
                right.Emit(writer);
                writer.MarkLabel(end);
                return;
            }
            System.Reflection.Emit.Label noValue = writer.DefineLabel();
            unwrapped.EmitWithCache(writer);
            writer.Emit(System.Reflection.Emit.OpCodes.Brfalse, noValue);
            if (ReferenceEquals(type, left.Type))
            {
                unwrapped.EmitCollection(writer);
            }
            else
            {
                unwrapped.Emit(writer);
            }
            writer.Emit(System.Reflection.Emit.OpCodes.Br, end);
            writer.MarkLabel(noValue);
            right.Emit(writer);
            writer.MarkLabel(end);
        }

        // The right operand may not run: after the node, what the left operand assigned is assigned.
        public override void Analyze(FlowAnalysis.CanHandleContext context)
        {
            left.Analyze(context);
            BitSets.BitVector afterLeft = new BitSets.BitVector(context.GetState());
            right.Analyze(context);
            context.SetState(afterLeft);
        }
    }
}
