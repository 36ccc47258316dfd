/*
 * Base for conditional nodes: checking evaluates the subclass condition, and under the Verify
 * option a non-runnable branch looks up its enclosing nodes for a pinned one. Matching passes the
 * current state onward only when the branch cannot run.
 */
using ILWriting;
using Visitation;
using TreeCloning;
using FlowAnalysis;
using Reachability;
using CodeModel;
using App.Visitors;
using App.Tree;
using BitSets;
using Data.Options;
using Hosting;
namespace Conditionals
{
    public abstract class BranchStatement : CodeNode
    {
        /// <summary>
        /// Refreshed from the Init flag on every CanApply call.
        /// </summary>
        protected bool Enabled;
        protected abstract bool Condition(EmitContext context);
        protected abstract bool CanRun();

        public override bool CanApply(EmitContext context)
        {
            bool ok = default;
            LayoutNode node;

            ok = Condition(context);
            // Condition is evaluated before this check, so it runs even when the ancestor walk
            // follows.
            if (!CanRun() && context.HasAll(OptionSet.OptionFlags.Verify))
            {
                node = context.Reference;
                // The walk stops at the first pinned ancestor, which triggers one failure report,
                // or at the first EmitterHost; that host is tested for pinning before the walk
                // stops.
                while (node != null)
                {
                    if (node.IsPinned())
                    {
                        ReportFailure(context);
                        break;
                    }
                    if (node is EmitterHost)
                    {
                        break;
                    }
                    node = node.Parent;
                }
            }
            Enabled = context.HasFlag(OptionSet.OptionFlags.Init);
            return ok;
        }

        protected override bool TryMatch(CanHandleContext context)
        {
            if (CanRun())
            {
                return true;
            }
            // With a target, a new BitVector built from the current state is merged into it;
            // otherwise the handler receives the context. Both paths return true.
            if (context.GetTarget() != null)
            {
                context.GetTarget().Merge(new BitVector(context.GetState()));
            }
            else
            {
                context.GetHandler().Handle(context);
            }
            return true;
        }
    }
}
