/*
 * Represents a two-operand operator node that is simplified, emitted, cloned and bound to a
 * runtime helper call. Simplify reduces a constant operand when the other operand already has a
 * type. EmitDiscard (emitted for effect) hands logical operators and overflow-checked arithmetic
 * to the base emitter and otherwise emits both operands for effect. Binding maps the operator kind to a helper method name and passes
 * the bound operands, plus an optional context, to BuildCall. CompileToTree instead builds a
 * four-argument call on the module's helper type, and MemberEntry records an operator signature
 * whose constructors fill in omitted types.
 */
using App.InitializedCreations;
using App.Visitors;
using ArgumentWrappers;
using Arguments;
using Ast;
using BinaryNodes;
using Bindings;
using TreeCloning;
using ILWriting;
using Compilation;
using EnumLiterals;
using Conditionals;
using Configuration;
using Constants;
using Data.Options;
using ModelTypes;
using Dynamic.Conversion;
using Emitting;
using Flags;
using OperationBindingFlags;
using Lookup;
using Messages;
using Nodes;
using IntLiteralNodes;
using Rewriting;
using ExpressionModel;
using VisitableNodes;
using ConditionalNodes;
using ConstantNodes;

namespace ExpressionRewriting
{
    public partial class BinaryExpression : Expression2, IVisitable
    {
        public override void VisitOperands(ILWriter writer)
        {
            // Left is visited before right, so visitors see the operands in source order.
            GetLeftOperand().VisitOperands(writer);
            GetRightOperand().VisitOperands(writer);
        }

        public override void EmitDiscard(ILWriter writer)
        {
            // Emitted for its effect only. Any bit in LogicalMask, or an overflow-checked multiply,
            // add or subtract, sends emission to the base class (the value, then a pop). For
            // example, Division with CheckOverflow set still takes the operand-only path below.
            if ((operatorKind & BinaryOperator.LogicalMask) != 0
                || (writer.HasFlag(BitFlags.EmitFlag.CheckOverflow)
                    && (operatorKind == BinaryOperator.Multiply
                        || operatorKind == BinaryOperator.Addition
                        || operatorKind == BinaryOperator.Subtraction)))
            {
                base.EmitDiscard(writer);
                return;
            }
            // Left is emitted before right to keep operand order.
            leftOperand.EmitDiscard(writer);
            rightOperand.EmitDiscard(writer);
        }

        public override Expression2 Simplify(ILWriter writer)
        {
            // Only non-logical operators try constant reduction.
            if ((operatorKind & BinaryOperator.LogicalMask) == 0)
            {
                // The left constant is tried first and the method returns after one reduction, so
                // in one call at most one operand changes and base.Simplify is skipped.
                ConstantNode constant = leftOperand as ConstantNode;
                if (constant != null && rightOperand.IsTyped())
                {
                    // Prepare runs before Reduce on the same value, and the reduced result
                    // replaces the constant node in the operand slot.
                    constant.GetValue().Prepare(writer);
                    leftOperand = constant.GetValue().Reduce(writer);
                    return this;
                }

                constant = rightOperand as ConstantNode;
                if (constant != null && leftOperand.IsTyped())
                {
                    constant.GetValue().Prepare(writer);
                    rightOperand = constant.GetValue().Reduce(writer);
                    return this;
                }
            }
            // This is reached for logical operators, or when neither operand is a constant paired
            // with a typed partner.
            return base.Simplify(writer);
        }

        protected override void CopyStateTo(CloneContext context, Expression2 target)
        {
            // The target must be a BinaryExpression, or the cast throws an InvalidCastException;
            // both operands are assigned clones made through the same context.
            BinaryExpression copy = (BinaryExpression)target;
            copy.leftOperand = leftOperand.Clone(context);
            copy.rightOperand = rightOperand.Clone(context);
        }

        public Expression2 CompileToTree(OptionSet options, NodeList arguments)
        {
            // The capacity of four matches the four items added below.
            NodeList items = new NodeList(4);
            // The member chain built here is reused as the receiver for the operator description
            // argument.
            ConditionalNode target = new ConditionalNode(
                new ConditionalNode(
                    new BinaryNode(BinaryNode.Default, StringTable.GetString(978), Location),
                    StringTable.GetString(80580),
                    Location),
                StringTable.GetString(80592),
                Location);

            // The two conditions combine, so a checked logical operator carries Checked and
            // Logical together.
            LookupFlags flags = LookupFlags.None;
            if (options.HasAll(OptionSet.OptionFlags.Checked))
            {
                flags = LookupFlags.Checked;
            }
            if ((operatorKind & BinaryOperator.LogicalMask) != 0)
            {
                flags |= LookupFlags.Logical;
            }

            // The first argument pairs the flags, as an int literal, with a reference to the
            // module's operator type.
            items.Add(new ListItem(new CompositeNode(
                new IntLiteralNode(options.GetSelection(), (int)flags, Location),
                options.GetCursor().GetModule().OperatorType.GetOrResolveTarget())));
            // The second argument reads a member of the target chain together with this operator's
            // description.
            items.Add(new ListItem(new ConditionalNode(
                new ConditionalNode(target, StringTable.GetString(80618), Location),
                DescribeOperator(),
                Location)));
            // The third and fourth arguments carry the document range and the caller's arguments
            // rewritten as an expression.
            items.Add(new ListItem(new ArgumentWrapper(options.GetDocumentRange(), Location)));
            items.Add(new ListItem(new ExpressionRewriter(arguments.ToExpression(options), Location)));

            // The result calls a member of the module's helper type with the four items in the
            // order they were added.
            return new BindingNode(
                new ConditionalNode(
                    new PassthroughNode(options.GetCursor().GetModule().HelperType.GetOrResolveTarget(), Location),
                    StringTable.GetString(109832),
                    Location),
                items);
        }

        public override Expression2 VisitCallSite(OptionSet options)
        {
            return BindWithContext(options, null);
        }

        public Expression2 BindWithContext(OptionSet options, Expression2 context)
        {
            string methodName;
            bool isComparison = false;
            // A checked variant is chosen only when no context is given and the Checked option is
            // set.
            bool useChecked = context == null
                && options.HasAll(OptionSet.OptionFlags.Checked);

            switch (operatorKind)
            {
                case BinaryOperator.Addition:
                    // Float result types always keep the unchecked name. For example, Addition
                    // with Checked set, no context and a non-float Type picks the first
                    // name, while passing a context picks the second.
                    methodName = useChecked && !IsFloatType(Type)
                        ? StringTable.GetString(109866)
                        : StringTable.GetString(107168);
                    break;
                case BinaryOperator.Subtraction:
                    methodName = useChecked && !IsFloatType(Type)
                        ? StringTable.GetString(109958)
                        : StringTable.GetString(107734);
                    break;
                case BinaryOperator.Multiply:
                    methodName = useChecked && !IsFloatType(Type)
                        ? StringTable.GetString(109924)
                        : StringTable.GetString(107622);
                    break;
                // Division and every operator below have no checked variant.
                case BinaryOperator.Division:
                    methodName = StringTable.GetString(107260);
                    break;
                case BinaryOperator.Modulus:
                    methodName = StringTable.GetString(107578);
                    break;
                case BinaryOperator.LeftShift:
                    methodName = StringTable.GetString(107468);
                    break;
                case BinaryOperator.RightShift:
                    methodName = StringTable.GetString(107674);
                    break;
                case BinaryOperator.Equality:
                    methodName = StringTable.GetString(107368);
                    // The comparison flag only matters when a context is given, where it adds an
                    // extra argument.
                    isComparison = true;
                    break;
                case BinaryOperator.Inequality:
                    methodName = StringTable.GetString(107448);
                    isComparison = true;
                    break;
                case BinaryOperator.LessThan:
                    methodName = StringTable.GetString(107524);
                    isComparison = true;
                    break;
                case BinaryOperator.LessThanOrEqual:
                    methodName = StringTable.GetString(107544);
                    isComparison = true;
                    break;
                case BinaryOperator.GreaterThan:
                    methodName = StringTable.GetString(107382);
                    isComparison = true;
                    break;
                case BinaryOperator.GreaterThanOrEqual:
                    methodName = StringTable.GetString(107408);
                    isComparison = true;
                    break;
                case BinaryOperator.BitwiseAnd:
                    methodName = StringTable.GetString(107200);
                    break;
                case BinaryOperator.BitwiseOr:
                    methodName = StringTable.GetString(107232);
                    break;
                case BinaryOperator.ExclusiveOr:
                    methodName = StringTable.GetString(107304);
                    break;
                case BinaryOperator.LogicalAnd:
                    methodName = StringTable.GetString(109890);
                    break;
                case BinaryOperator.LogicalOr:
                    methodName = StringTable.GetString(109908);
                    break;
                default:
                    // Any operator kind not listed here throws, with the kind appended to the
                    // message.
                    throw new ConfigurationException(StringTable.GetString(109992) + operatorKind);
            }

            // The list starts with room for two but grows. With a context, a comparison gets left,
            // right, a false literal and the context (four arguments), while Addition gets three.
            NodeList arguments = new NodeList(2);
            // Both operands become expression-tree nodes with the same options before the call is
            // built.
            arguments.Add(new ListItem(leftOperand.VisitCallSite(options)));
            arguments.Add(new ListItem(rightOperand.VisitCallSite(options)));
            if (context != null)
            {
                if (isComparison)
                {
                    arguments.Add(new ListItem(new BoolLiteralNode(options.GetSelection(), false, Location)));
                }
                arguments.Add(new ListItem(context));
            }
            return BuildCall(options, methodName, arguments);
        }

        public override object AcceptVisitor(NodeVisitor visitor)
        {
            // This is the double-dispatch hook that lets the visitor choose its overload for
            // binary expressions.
            return visitor.Visit(this);
        }

        public partial class MemberEntry
        {
            protected readonly TypeInfo PrimaryOperand;
            protected readonly TypeInfo SecondaryOperand;
            protected readonly TypeInfo ResultType;
            protected readonly TypeInfo FallbackOperand;
            public readonly BinaryOperator OperatorKind;
            /// <summary>
            /// Unlike the readonly fields above, this one can be reassigned after construction.
            /// </summary>
            public TypeInfo OperandType;

            /// <summary>
            /// In these overloads the fourth argument is the result type. Here the result type
            /// defaults to the primary operand type.
            /// </summary>
            public MemberEntry(TypeInfo primary, TypeInfo secondary, BinaryOperator kind)
                : this(primary, secondary, kind, primary)
            {
            }

            /// <summary>
            /// Both operands share one type, and the result type is given separately.
            /// </summary>
            public MemberEntry(TypeInfo operand, BinaryOperator kind, TypeInfo result)
                : this(operand, operand, kind, result)
            {
            }

            /// <summary>
            /// Both operands and the result all use the single given type.
            /// </summary>
            public MemberEntry(TypeInfo operand, BinaryOperator kind)
                : this(operand, operand, kind, operand)
            {
            }
        }
    }
}
