/*
 * Shared base for node processors: CanApply walks the emit state's root node list, then records an
 * option flag and the emit state in fields, and always returns true. TryMatch always accepts.
 * Transform runs the base logic but always hands back an empty expression, and ReportDiagnostic
 * raises a fixed error against Target.
 */
using TreeCloning;
using CodeModel;
using Data.Options;
using Emitting;
using Reachability;
using Messages;
using Visitation;
using FlowAnalysis;

namespace Weaving.Emitters.Core
{
    public abstract class ProcessorBase : CodeNode
    {

        /// <summary>
        /// Assigned only in CanApply from the context's options, so it stays false until CanApply
        /// has run.
        /// </summary>
        protected bool IsPending;

        /// <summary>
        /// Emit state captured in CanApply after its root node list has been processed.
        /// </summary>
        protected IEmitState CurrentScope;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CopyTo(CloneContext context, CodeNode target)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanApply(EmitContext context)
        {
            // Runs before the fields below are assigned, so during this walk they still hold
            // values from any earlier CanApply call.
            ProcessList(context, context.GetEmitState().GetRootNode());
            IsPending = context.HasAny((OptionSet.OptionFlags)16392);
            CurrentScope = context.GetEmitState();
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool TryMatch(CanHandleContext context)
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionNode Transform(ExpressionNode node)
        {
            base.Transform(node);
            // The base result is discarded and the node is replaced by an empty expression.
            return ExpressionNode.CreateEmpty();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void ReportDiagnostic(EmitContext context)
        {
            // Diagnostic 153 goes through the sibling cursor, with Target as its location and its
            // message from the string table.
            context.GetSiblingCursor().Report(153, Target, StringTable.Get(188024));
        }
    }

}
