/*
 * The node kind for a for loop as the parser assembles it over several reductions: the place it
 * was written, then its initializer, its condition, its iterator and its body as they are reduced.
 * The visitor (App.Visitors.NodeVisitor) has a handler for it. It is a loop (CodeModel.Emitter),
 * the target of the break and continue statements of its body, and checks, analyses and emits as
 * the while loop (App.Conditions.ConditionRewriter) does, with the initializer run first and the
 * iterator run where continue jumps to, before the condition is tested at the bottom. A missing
 * condition loops until a break.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using BitSets;
using CodeModel;
using Dynamic.Conversion;
using ILWriting;
using TreeCloning;
using Reachability;
using Visitation;
using FlowAnalysis;

namespace ForStatements
{
    public class ForStatement : Emitter
    {
        private CodeNode initializer;
        public ExpressionModel.Expression2 Condition;
        public CodeNode Iterator;

        private bool neverRuns;

        private bool runsForever;

        private bool hasBreak;

        private List<BitVector> breakVectors;

        public ForStatement(Context.SourceLocation location)
        {
            Target = location;
        }

        public void SetInitializer(CodeNode value)
        {
            initializer = value;
        }

        public CodeNode GetInitializer()
        {
            return initializer;
        }

        // The initializer, the condition and the iterator are checked in the order written, then
        // the body with this loop as the break and continue target. A constant condition decides
        // the loop here, as the while loop's does; no condition at all runs it until a break.
        public override bool Matches(EmitContext context)
        {
            bool ok = true;
            if (initializer != null)
            {
                ok &= initializer.CanApply(context);
            }
            if (Condition != null)
            {
                Condition = Condition.Resolve(context);
                if (Condition == null)
                {
                    ok = false;
                }
            }
            ValueNode constant = Condition as ValueNode;
            if (constant != null)
            {
                neverRuns = constant.IsExactType();
                runsForever = !neverRuns;
            }
            else
            {
                runsForever = Condition == null;
            }
            if (Iterator != null)
            {
                ok &= Iterator.CanApply(context);
            }
            ok &= base.Matches(context);
            return ok;
        }

        protected override void EmitInstructions(ILWriter writer)
        {
            if (initializer != null)
            {
                initializer.Generate(writer);
            }
            if (neverRuns)
            {
                // A false condition leaves only the initializer.
                Condition.MarkSequencePoint(writer);
                return;
            }
            Label continueLabel = writer.ContinueLabel;
            Label breakLabel = writer.BreakLabel;
            writer.ContinueLabel = writer.DefineLabel();
            writer.BreakLabel = writer.DefineLabel();
            Label loop = writer.DefineLabel();
            Label test = writer.DefineLabel();
            // The condition is tested at the bottom, so the first pass jumps straight to it.
            writer.Emit(OpCodes.Br, test);
            writer.MarkLabel(loop);
            GetBody().Generate(writer);
            writer.MarkLabel(writer.ContinueLabel);
            if (Iterator != null)
            {
                Iterator.Generate(writer);
            }
            writer.MarkLabel(test);
            if (Condition == null || Condition is ValueNode)
            {
                if (Condition != null)
                {
                    Condition.MarkSequencePoint(writer);
                }
                writer.Emit(OpCodes.Br, loop);
            }
            else
            {
                writer.MarkSequencePoint(Condition.GetLocation());
                Condition.EmitBranch(writer, loop, true);
            }
            writer.MarkLabel(writer.BreakLabel);
            writer.ContinueLabel = continueLabel;
            writer.BreakLabel = breakLabel;
        }

        protected override bool IsReachable(CanHandleContext context)
        {
            if (initializer != null)
            {
                initializer.Match(context);
            }
            if (Condition != null)
            {
                Condition.Analyze(context);
            }
            // As in the while loop: the state after the loop is the state once the condition was
            // tested, or, for a loop that only a break leaves, what the breaks leave.
            BitVector exit = new BitVector(context.GetInitialVector());
            context.RestoreVector(context.GetSavedVector());
            GetBody().Match(context);
            if (Iterator != null)
            {
                Iterator.Match(context);
            }
            if (breakVectors != null)
            {
                exit = BitVector.And(breakVectors);
                breakVectors = null;
            }
            context.SetCurrentVector(exit);
            return runsForever && !hasBreak;
        }

        public override ExpressionNode Rewrite(ExpressionNode state)
        {
            if (state.IsUnreachable())
            {
                return state;
            }
            base.Rewrite(state);
            if (initializer != null)
            {
                state = initializer.Transform(state);
            }
            if (neverRuns)
            {
                GetBody().Transform(ExpressionNode.CreateUnreachable());
                if (Iterator != null)
                {
                    Iterator.Transform(ExpressionNode.CreateUnreachable());
                }
                return state;
            }
            GetBody().Transform(state);
            if (Iterator != null)
            {
                // The iterator is reached through continue even when the body's end is not.
                Iterator.Transform(state);
            }
            if (runsForever && !hasBreak)
            {
                return ExpressionNode.CreateUnreachable();
            }
            return state;
        }

        public override void Collect(CanHandleContext context)
        {
            // Only a loop that no condition ends is left by its breaks alone.
            if (!runsForever)
            {
                return;
            }
            if (breakVectors == null)
            {
                breakVectors = new List<BitVector>();
            }
            breakVectors.Add(context.GetCurrentVector());
        }

        public override void MarkBreak()
        {
            hasBreak = true;
        }

        public override object Accept(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            ForStatement copy = (ForStatement)target;
            if (initializer != null)
            {
                copy.initializer = initializer.Clone(cloneContext);
            }
            if (Condition != null)
            {
                copy.Condition = Condition.Clone(cloneContext);
            }
            if (Iterator != null)
            {
                copy.Iterator = Iterator.Clone(cloneContext);
            }
            if (GetBody() != null)
            {
                copy.SetBody(GetBody().Clone(cloneContext));
            }
        }
    }
}
