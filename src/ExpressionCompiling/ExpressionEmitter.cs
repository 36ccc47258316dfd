/*
 * Emits IL for a binary operation whose operands may be wrapped in ExpressionWrapper targets. It
 * chooses between a short-circuit path for boolean and/or, a path for equality and inequality, and
 * a general path that tests the targets before running the operator or a resolved operator method.
 * VisitChildren must run before EmitTo: it wraps nullable operands into PrimaryTarget and
 * SecondaryTarget, lifts plain operands, resolves Conversion for object-typed left operands and
 * copies ResultType from Operation. EmitTo then reads those fields, and with optimization on it
 * may replace Left and Right with analyzed forms. RewriteWith, Interpret and Rebuild hand the work
 * back to the wrapped BinaryExpression.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using ILWriting;
using App.Dynamic.Expressions;
using Ast;
using Binding;
using CallEmission;
using OverloadResolution;
using Compilation;
using Context;
using Conversions;
using Data.Options;
using Descriptors;
using ModelTypes;
using ExpressionRewriting;
using ExpressionWrappers;
using BoolLiterals;
using Int32Literals;
using Flags;
using Generics;
using ModelMethods;
using Nodes;
using ConditionalNodes;
using ConstantNodes;
using ReflectionHelpers;
using ModelMembers;
using ExpressionModel;
using FlowAnalysis;
using BinaryOperator = ExpressionRewriting.BinaryExpression.BinaryOperator;

namespace ExpressionCompiling
{
    /// <summary>
    /// Wraps a BinaryExpression but keeps its own operands, which VisitChildren may replace with
    /// wrappers or conversions, so Left and Right can differ from Operation.GetLeftOperand() and
    /// GetRightOperand().
    /// </summary>
    internal class ExpressionEmitter : Expression2
    {
        public BinaryExpression Operation { get; private set; }

        public ExpressionEmitter(BinaryExpression operation)
        {
            Operation = operation;
            location = operation.GetLocation();
        }

        public Expression2 Left { get; set; }

        public Expression2 Right { get; set; }

        /// <summary>
        /// Set in VisitChildren to the wrapper around Left when Left's type is nullable; null means
        /// the left side has no target to test.
        /// </summary>
        public ExpressionWrapper PrimaryTarget { get; set; }

        /// <summary>
        /// Set like PrimaryTarget, but for the right side.
        /// </summary>
        public ExpressionWrapper SecondaryTarget { get; set; }

        /// <summary>
        /// Operator method resolved for an object-typed left operand; when set, emission calls it
        /// instead of Operation.EmitOperator and RewriteWith defers binding to it.
        /// </summary>
        public AttributeBuilderSource Conversion { get; set; }

        /// <summary>
        /// Only BitwiseAnd and BitwiseOr over a Boolean target qualify, and either target suffices.
        /// So when PrimaryTarget is null, a true result implies SecondaryTarget is set, which
        /// EmitLogical relies on.
        /// </summary>
        private bool IsBooleanLogic()
        {
            if (Operation.GetOperation() != BinaryOperator.BitwiseAnd &&
                Operation.GetOperation() != BinaryOperator.BitwiseOr)
            {
                return false;
            }

            if (PrimaryTarget != null && PrimaryTarget.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Boolean)
            {
                return true;
            }

            return SecondaryTarget != null && SecondaryTarget.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Boolean;
        }

        public override bool IsReducible()
        {
            return Left.IsReducible() || Right.IsReducible();
        }

        public override Expression2 VisitCallSite(OptionSet options)
        {
            // Without a resolved operator method the operation binds itself.
            if (Conversion == null)
            {
                return Operation.VisitCallSite(options);
            }

            // The deferred call gets the operation's original operands, not the possibly wrapped
            // Left and Right, and uses BindWithContext as its binding callback.
            var arguments = new NodeList(2);
            arguments.Add(new ListItem(Operation.GetLeftOperand()));
            arguments.Add(new ListItem(Operation.GetRightOperand()));
            return new DeferredExpression(Conversion, arguments,
                new Func<OptionSet, Expression2, Expression2>(Operation.BindWithContext), Location).VisitCallSite(options);
        }

        protected override Expression2 VisitChildren(OptionSet options)
        {
            // The pass without children wraps and resolves operators; the other pass only lifts
            // operands.
            if (!options.HasChildren())
            {
                // The null check on PrimaryTarget keeps a repeated visit from wrapping Left twice;
                // PrimaryTarget stays null if WrapOrCreate returns something other than an
                // ExpressionWrapper.
                if (PrimaryTarget == null && Left != null && Left.Type.IsNullable())
                {
                    Left = ExpressionWrapper.WrapOrCreate(Left);
                    PrimaryTarget = Left as ExpressionWrapper;
                }

                if (SecondaryTarget == null && Right != null && Right.Type.IsNullable())
                {
                    Right = ExpressionWrapper.WrapOrCreate(Right);
                    SecondaryTarget = Right as ExpressionWrapper;
                }

                // Only object-typed left operands look for user-defined operators. Candidates are
                // fetched from Left's type by the operation's precedence, and the resolved method
                // goes into Conversion, which moves EmitTo and RewriteWith onto the call path.
                // Resolve takes the argument list by ref, so it may replace it.
                if (Left.Type.TypeCode() == FieldDescriptor.FieldTypeCode.Object)
                {
                    IList<ArrayNode> candidates = MemberTables.BindingContext.GetOperatorMethods(Left.Type,
                        BinaryExpression.GetPrecedence(Operation.GetOperation()), false);
                    var arguments = new NodeList(2);
                    arguments.Add(new ListItem(Left));
                    arguments.Add(new ListItem(Right));
                    var lookup = new CollectionNode(candidates, (CollectionNode.ResolutionFlags)0, Location);
                    Conversion = lookup.Resolve(options, ref arguments) as AttributeBuilderSource;
                }
            }
            else
            {
                // Operands that are already wrapped or already nullable are left alone; the rest
                // are converted through LiftOperand.
                if (PrimaryTarget == null && !Left.Type.IsNullable())
                {
                    Left = LiftOperand(options, Left);
                }

                if (SecondaryTarget == null && !Right.Type.IsNullable())
                {
                    Right = LiftOperand(options, Right);
                }
            }

            // EmitTo reads ResultType to decide whether to wrap the result and which empty node to
            // emit, so it must be copied here.
            ResultType = Operation.Type;
            Tag = Operation.Tag;
            return this;
        }

        /// <summary>
        /// Chooses the target type. An operand that reports HasValue takes the other side's type,
        /// so a Left with HasValue gets Right.Type; if both report it, both get Right.Type. A
        /// non-nullable choice goes through BindingHelpers.InvokeMethod with the cursor before the
        /// conversion is built.
        /// </summary>
        private Expression2 LiftOperand(OptionSet options, Expression2 operand)
        {
            TypeInfo type;
            if (operand.HasValue())
            {
                type = Left.HasValue() ? Right.Type : Left.Type;
            }
            else
            {
                type = operand.Type;
            }

            if (!type.IsNullable())
            {
                type = BindingHelpers.InvokeMethod(options.GetCursor(), type);
            }

            return Nullables.NullableWrapper.Create(operand, type);
        }

        public override void EmitTo(ILWriter writer)
        {
            // Order matters: boolean and/or with no resolved method takes the short-circuit path
            // first, and equality-mask operations never reach the general path below.
            if (IsBooleanLogic() && Conversion == null)
            {
                EmitLogical(writer);
                return;
            }

            if ((Operation.GetOperation() & BinaryOperator.EqualityMask) != 0)
            {
                EmitEquality(writer);
                return;
            }

            Label nullLabel = writer.DefineLabel();
            Label endLabel = writer.DefineLabel();

            // Analysis runs only with the Optimize flag and a reducible Right, and it overwrites
            // the stored operands, so all later emission uses the analyzed forms.
            if (writer.HasFlag(BitFlags.EmitFlag.Optimize) && Right.IsReducible())
            {
                Left = Left.Analyze(writer);
                Right = Right.Analyze(writer);
            }

            // The targets' EmitWithCache values are tested together. When both exist, And combines
            // them, so the branch below goes to nullLabel if either is zero; for example, 1 and 0
            // gives 0.
            if (PrimaryTarget != null)
            {
                PrimaryTarget.EmitWithCache(writer);
            }

            // When the operation's two operands are equal, the right test is skipped because it
            // would only repeat the left one.
            if (SecondaryTarget != null && !Operation.GetLeftOperand().Equals(Operation.GetRightOperand()))
            {
                SecondaryTarget.EmitWithCache(writer);
                if (PrimaryTarget != null)
                {
                    writer.Emit(OpCodes.And);
                }
            }

            writer.EmitBranch(OpCodes.Brfalse, nullLabel);

            if (Conversion != null)
            {
                var arguments = new NodeList(2);
                arguments.Add(new ListItem(Left));
                arguments.Add(new ListItem(Right));
                var call = default(MethodCallEmitter);
                call.EmitCore(writer, Conversion, arguments, false, default(SourceLocation?));
            }
            else
            {
                Operation.EmitOperator(writer, Left, Right);
            }

            // For a nullable result type, the raw operator result is wrapped with the constructor
            // from CastToExpression before jumping to the end.
            if (ResultType.IsNullable())
            {
                writer.Emit(OpCodes.Newobj, BindingHelpers.CastToExpression(ResultType));
            }

            writer.EmitBranch(OpCodes.Br_S, endLabel);
            writer.MarkLabel(nullLabel);

            // On the missing-value path, comparisons push 0, so a comparison with a missing side
            // is false; other operations get the node NodeFactory creates for ResultType.
            if ((Operation.GetOperation() & BinaryOperator.ComparisonMask) != 0)
            {
                writer.EmitInt(0);
            }
            else
            {
                NodeFactory.Create(ResultType, Location).EmitTo(writer);
            }

            writer.MarkLabel(endLabel);
        }

        /// <summary>
        /// Short-circuit and/or over wrapped operands; isOr decides which target's EmitCollection
        /// each branch takes, which constant is pushed and which branch condition is used.
        /// </summary>
        private void EmitLogical(ILWriter writer)
        {
            Label primaryLabel = writer.DefineLabel();
            Label secondaryLabel = writer.DefineLabel();
            Label endLabel = writer.DefineLabel();
            Label nullLabel = writer.DefineLabel();
            bool isOr = Operation.GetOperation() == BinaryOperator.BitwiseOr;

            // When both sides are wrapped and neither reports HasValue, both operands are either
            // analyzed or have their target chains emitted, and then Left and Right are tested in
            // turn.
            if (PrimaryTarget != null && !Left.HasValue() && SecondaryTarget != null && !Right.HasValue())
            {
                if (writer.HasFlag(BitFlags.EmitFlag.Optimize) && Operation.GetRightOperand().IsReducible())
                {
                    Left = Left.Analyze(writer);
                    Right = Right.Analyze(writer);
                }
                else
                {
                    PrimaryTarget.EmitChain(writer);
                    SecondaryTarget.EmitChain(writer);
                }

                // Trace: a nonzero Left jumps to secondaryLabel and a nonzero Right jumps to
                // primaryLabel. Otherwise PrimaryTarget's test decides: zero goes to
                // secondaryLabel, nonzero falls into primaryLabel. For Or, primaryLabel yields
                // SecondaryTarget's collection and secondaryLabel yields PrimaryTarget's; for And
                // the two are swapped.
                Left.EmitTo(writer);
                writer.EmitBranch(OpCodes.Brtrue_S, secondaryLabel);
                Right.EmitTo(writer);
                writer.EmitBranch(OpCodes.Brtrue_S, primaryLabel);
                PrimaryTarget.EmitWithCache(writer);
                writer.EmitBranch(OpCodes.Brfalse_S, secondaryLabel);
                writer.MarkLabel(primaryLabel);
                if (isOr)
                {
                    SecondaryTarget.EmitCollection(writer);
                }
                else
                {
                    PrimaryTarget.EmitCollection(writer);
                }

                writer.EmitBranch(OpCodes.Br_S, endLabel);
                writer.MarkLabel(secondaryLabel);
                if (isOr)
                {
                    PrimaryTarget.EmitCollection(writer);
                }
                else
                {
                    SecondaryTarget.EmitCollection(writer);
                }
            }
            else if (PrimaryTarget == null)
            {
                // Only the right side is wrapped here, and IsBooleanLogic guarantees
                // SecondaryTarget is set. A BoolNodeBase left emits only the right chain and then
                // a fixed 1 for Or or 0 for And, wrapped into ResultType; Left itself is never
                // emitted.
                if (Left is BoolNodeBase)
                {
                    SecondaryTarget.EmitChain(writer);
                    writer.EmitInt(isOr ? 1 : 0);
                    writer.Emit(OpCodes.Newobj, BindingHelpers.CastToExpression(ResultType));
                }
                else if (Left.HasValue())
                {
                    // When Left reports HasValue, the right target decides. Or jumps to the empty
                    // result on zero and And jumps on nonzero; otherwise SecondaryTarget's
                    // collection is the result.
                    SecondaryTarget.Emit(writer);
                    writer.EmitBranch(isOr ? OpCodes.Brfalse_S : OpCodes.Brtrue_S, nullLabel);
                    SecondaryTarget.EmitCollection(writer);
                    writer.EmitBranch(OpCodes.Br_S, endLabel);
                    writer.MarkLabel(nullLabel);
                    NodeFactory.Create(ResultType, Location).EmitTo(writer);
                }
                else
                {
                    // The value on the stack short-circuits. For Or, nonzero falls through to a
                    // wrapped 1; for And, zero falls through to a wrapped 0. The other case jumps
                    // to SecondaryTarget's collection.
                    Left.EmitTo(writer);
                    SecondaryTarget.EmitChain(writer);
                    writer.EmitBranch(isOr ? OpCodes.Brfalse_S : OpCodes.Brtrue_S, secondaryLabel);
                    writer.EmitInt(isOr ? 1 : 0);
                    writer.Emit(OpCodes.Newobj, BindingHelpers.CastToExpression(ResultType));
                    writer.EmitBranch(OpCodes.Br_S, endLabel);
                    writer.MarkLabel(secondaryLabel);
                    SecondaryTarget.EmitCollection(writer);
                }
            }
            else
            {
                // Mirrors the branch above with the left side wrapped. PrimaryTarget's chain is
                // emitted first in every sub-case, and SecondaryTarget is only required where Left
                // reports HasValue, which checks it.
                PrimaryTarget.EmitChain(writer);
                if (Right is BoolNodeBase)
                {
                    writer.EmitInt(isOr ? 1 : 0);
                    writer.Emit(OpCodes.Newobj, BindingHelpers.CastToExpression(ResultType));
                }
                else if (Right.HasValue())
                {
                    PrimaryTarget.Emit(writer);
                    writer.EmitBranch(isOr ? OpCodes.Brfalse_S : OpCodes.Brtrue_S, nullLabel);
                    PrimaryTarget.EmitCollection(writer);
                    writer.EmitBranch(OpCodes.Br_S, endLabel);
                    writer.MarkLabel(nullLabel);
                    NodeFactory.Create(ResultType, Location).EmitTo(writer);
                }
                else if (Left.HasValue() && SecondaryTarget != null)
                {
                    // Inverted relative to the other sub-cases: Or jumps to SecondaryTarget's
                    // collection on nonzero and And jumps on zero, while the fall-through yields
                    // the empty node for ResultType.
                    SecondaryTarget.Emit(writer);
                    writer.EmitBranch(isOr ? OpCodes.Brtrue_S : OpCodes.Brfalse_S, secondaryLabel);
                    NodeFactory.Create(ResultType, Location).EmitTo(writer);
                    writer.EmitBranch(OpCodes.Br_S, endLabel);
                    writer.MarkLabel(secondaryLabel);
                    SecondaryTarget.EmitCollection(writer);
                }
                else
                {
                    // Right's value short-circuits the same way Left's does in the right-wrapped
                    // case, falling back to PrimaryTarget's collection.
                    Right.EmitTo(writer);
                    writer.EmitBranch(isOr ? OpCodes.Brfalse_S : OpCodes.Brtrue_S, primaryLabel);
                    writer.EmitInt(isOr ? 1 : 0);
                    writer.Emit(OpCodes.Newobj, BindingHelpers.CastToExpression(ResultType));
                    writer.EmitBranch(OpCodes.Br_S, endLabel);
                    writer.MarkLabel(primaryLabel);
                    PrimaryTarget.EmitCollection(writer);
                }
            }

            writer.MarkLabel(endLabel);
        }

        private void EmitEquality(ILWriter writer)
        {
            // When the other operand reports HasValue, only the wrapped side's cached test is
            // needed. It is the result for Inequality; for Equality it is inverted by comparing
            // with 0, so a test of 1 becomes 0.
            if (PrimaryTarget != null && Operation.GetRightOperand().HasValue())
            {
                PrimaryTarget.EmitWithCache(writer);
                if (Operation.GetOperation() == BinaryOperator.Equality)
                {
                    writer.EmitInt(0);
                    writer.Emit(OpCodes.Ceq);
                }

                return;
            }

            if (SecondaryTarget != null && Operation.GetLeftOperand().HasValue())
            {
                SecondaryTarget.EmitWithCache(writer);
                if (Operation.GetOperation() == BinaryOperator.Equality)
                {
                    writer.EmitInt(0);
                    writer.Emit(OpCodes.Ceq);
                }

                return;
            }

            Label falseLabel = writer.DefineLabel();
            Label endLabel = writer.DefineLabel();

            // With a resolved operator method, the targets are tested before the call is emitted.
            if (Conversion != null)
            {
                Expression2 left = Left;
                if (PrimaryTarget != null)
                {
                    PrimaryTarget.EmitWithCache(writer);
                }
                else if (!(Left is GenericParamRef))
                {
                    Left.EmitTo(writer);
                    var binder = new Binder(Left.Type);
                    binder.Store(writer);
                    left = binder;
                }

                if (SecondaryTarget == null)
                {
                    writer.EmitBranch(OpCodes.Brfalse, falseLabel);
                }
                else
                {
                    SecondaryTarget.EmitWithCache(writer);
                    if (PrimaryTarget == null)
                    {
                        writer.EmitBranch(OpCodes.Brfalse, falseLabel);
                    }
                    else
                    {
                        // With both sides wrapped, differing tests jump to falseLabel, giving 1
                        // for Inequality and 0 for Equality. Equal tests are checked again through
                        // PrimaryTarget: zero on both sides pushes 1 for Equality or 0 for
                        // Inequality and skips the call, while nonzero continues to the call.
                        writer.EmitBranch(OpCodes.Bne_Un, falseLabel);
                        Label valueLabel = writer.DefineLabel();
                        PrimaryTarget.EmitWithCache(writer);
                        writer.EmitBranch(OpCodes.Brtrue, valueLabel);
                        writer.EmitInt(Operation.GetOperation() == BinaryOperator.Equality ? 1 : 0);
                        writer.EmitBranch(OpCodes.Br, endLabel);
                        writer.MarkLabel(valueLabel);
                    }
                }

                var arguments = new NodeList(2);
                arguments.Add(new ListItem(left));
                arguments.Add(new ListItem(Right));
                var call = default(MethodCallEmitter);
                call.EmitCore(writer, Conversion, arguments, false, default(SourceLocation?));
            }
            else
            {
                // Without a method, the raw values are compared first, and if they differ the
                // result comes from falseLabel.
                if (writer.HasFlag(BitFlags.EmitFlag.Optimize) && Operation.GetRightOperand().IsReducible())
                {
                    Left = Left.Analyze(writer);
                    Right = Right.Analyze(writer);
                }

                Left.EmitTo(writer);
                Right.EmitTo(writer);
                writer.EmitBranch(OpCodes.Bne_Un_S, falseLabel);

                if (PrimaryTarget != null)
                {
                    PrimaryTarget.EmitWithCache(writer);
                }

                if (SecondaryTarget != null)
                {
                    SecondaryTarget.EmitWithCache(writer);
                }

                // With both targets, the tests are combined by Ceq for Equality and Xor for
                // Inequality; tests of 1 and 0 give 0 with Ceq and 1 with Xor. With one target,
                // its test is the Equality result and is inverted with Ceq against 0 for
                // Inequality.
                if (PrimaryTarget != null && SecondaryTarget != null)
                {
                    writer.Emit(Operation.GetOperation() == BinaryOperator.Inequality ? OpCodes.Xor : OpCodes.Ceq);
                }
                else if (Operation.GetOperation() == BinaryOperator.Inequality)
                {
                    writer.EmitInt(0);
                    writer.Emit(OpCodes.Ceq);
                }
            }

            // falseLabel is reached only by the branches above and pushes 1 for Inequality and 0
            // otherwise.
            writer.EmitBranch(OpCodes.Br_S, endLabel);
            writer.MarkLabel(falseLabel);
            writer.EmitInt(Operation.GetOperation() == BinaryOperator.Inequality ? 1 : 0);
            writer.MarkLabel(endLabel);
        }

        /// <summary>
        /// Interpretation runs on the wrapped operation, not on this node's possibly rewritten
        /// operands.
        /// </summary>
        public override void Interpret(CanHandleContext context)
        {
            Operation.RewriteBinary(context);
        }

        public override System.Linq.Expressions.Expression Rebuild(BitFlags flags)
        {
            // Rebuilding uses this node's current Left and Right, which may already be wrapped,
            // lifted or analyzed.
            return Operation.BuildBinary(flags, Left, Right);
        }
    }
}
