/*
 * The conditional expression (c ? a : b) as the parser builds it: the condition (a CallTarget, the
 * test made a bool), the expression given when it holds (GetMember), the one given when it does not
 * (GetArguments; null where the parser recovered from a missing one) and the place of the '?'.
 * Both branches take one type: the one the other converts to implicitly (172 when each converts to
 * the other, 173 when neither does). A constant condition gives its branch; otherwise the condition
 * jumps to the second branch when it fails. The visitor (App.Visitors.NodeVisitor) has a handler
 * for it.
 */
namespace Invocations
{
    public class InvocationNode : global::ExpressionModel.Expression2
    {
        private readonly CallTargets.CallTarget target;
        private readonly ExpressionModel.Expression2 member;
        private readonly ExpressionModel.Expression2 arguments;

        public InvocationNode(CallTargets.CallTarget target, ExpressionModel.Expression2 member, ExpressionModel.Expression2 arguments, Context.SourceLocation location)
        {
            this.target = target;
            this.member = member;
            this.arguments = arguments;
            this.location = location;
        }

        public CallTargets.CallTarget GetTarget()
        {
            return target;
        }

        public ExpressionModel.Expression2 GetMember()
        {
            return member;
        }

        public ExpressionModel.Expression2 GetArguments()
        {
            return arguments;
        }

        private ExpressionModel.Expression2 condition;
        private ExpressionModel.Expression2 whenTrue;
        private ExpressionModel.Expression2 whenFalse;

        protected override ExpressionModel.Expression2 ResolveNode(Data.Options.OptionSet options)
        {
            if (arguments == null)
            {
                return null;
            }
            condition = target.Resolve(options);
            whenTrue = member.Resolve(options);
            whenFalse = arguments.Resolve(options);
            if (condition == null || whenTrue == null || whenFalse == null)
            {
                return null;
            }
            ModelTypes.TypeInfo trueType = whenTrue.Type;
            ModelTypes.TypeInfo falseType = whenFalse.Type;
            type = trueType;
            if (!ReferenceEquals(trueType, falseType))
            {
                ExpressionModel.Expression2 falseConverted = BindingSupport.ExpressionBuilder.Resolve(options, whenFalse, trueType, location);
                ExpressionModel.Expression2 trueConverted = BindingSupport.ExpressionBuilder.Resolve(options, whenTrue, falseType, location);
                if (falseConverted != null && trueConverted != null)
                {
                    options.GetSiblingCursor().Error(172, location, "{0} {1}", trueType.GetName(), falseType.GetName());
                    return null;
                }
                if (falseConverted != null)
                {
                    whenFalse = falseConverted;
                }
                else if (trueConverted != null)
                {
                    whenTrue = trueConverted;
                    type = falseType;
                }
                else
                {
                    options.GetSiblingCursor().Error(173, location, "{0} {1}", trueType == null ? whenTrue.Describe() : trueType.GetName(), falseType == null ? whenFalse.Describe() : falseType.GetName());
                    return null;
                }
            }
            Dynamic.Conversion.ValueNode constant = condition as Dynamic.Conversion.ValueNode;
            if (constant != null && constant.GetValue() is bool)
            {
                return (bool)constant.GetValue() ? whenTrue : whenFalse;
            }
            state = ExpressionModel.EmitState.Value;
            return this;
        }

        public override void Emit(ILWriting.ILWriter writer)
        {
            System.Reflection.Emit.Label falseTarget = writer.DefineLabel();
            System.Reflection.Emit.Label end = writer.DefineLabel();
            condition.EmitBranch(writer, falseTarget, false);
            whenTrue.Emit(writer);
            writer.Emit(System.Reflection.Emit.OpCodes.Br, end);
            writer.MarkLabel(falseTarget);
            whenFalse.Emit(writer);
            writer.MarkLabel(end);
        }

        // Each branch starts from the state the condition leaves when it holds or fails; after the
        // node, what both branches assigned is assigned.
        public override void Analyze(FlowAnalysis.CanHandleContext context)
        {
            condition.VisitCondition(context);
            BitSets.BitVector onTrue = context.GetStateWhenTrue();
            BitSets.BitVector onFalse = context.GetStateWhenFalse();
            context.SetState(new BitSets.BitVector(onTrue));
            whenTrue.Analyze(context);
            BitSets.BitVector afterTrue = context.GetState();
            context.SetState(new BitSets.BitVector(onFalse));
            whenFalse.Analyze(context);
            context.SetState(context.GetState() & afterTrue);
        }
    }
}
