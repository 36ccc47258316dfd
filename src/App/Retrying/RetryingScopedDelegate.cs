/*
 * Wraps one layout node and sends generation, matching and transforming straight to RetryTarget.
 * Only the applicability check changes state. It may first call ReportOwnerError with the context and
 * Target, then sets an option flag for the length of the wrapped check.
 */
using ILWriting;
using TreeCloning;
using Reachability;
namespace App.Retrying
{
    public class RetryingScopedDelegate : CodeModel.CodeNode
    {
        /// <summary>
        /// Gets every forwarded call; it is never null-checked.
        /// </summary>
        public App.Tree.LayoutNode RetryTarget;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanApply(Visitation.EmitContext a)
        {
            // The ReportOwnerError call runs only when AsTargetNode returns a node, and always before
            // the flag is set.
            if (a.AsTargetNode() != null)
            {
                ExpressionModel.Expression2.ReportOwnerError(a, Target);
            }
            // Set takes no value argument here; the returned scope is disposed after
            // RetryTarget.CanApply returns.
            using (Data.Options.OptionSet.FlagScope b = a.Set(Data.Options.OptionSet.OptionFlags.AXxgAnwDFim))
            {
                return RetryTarget.CanApply(a);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void EmitBody(ILWriter a)
        {
            // No emit flag is applied during generation.
            RetryTarget.Generate(a);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool TryMatch(FlowAnalysis.CanHandleContext a)
        {
            return RetryTarget.Match(a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ExpressionNode Transform(ExpressionNode a)
        {
            // The base pass runs before RetryTarget supplies the returned node.
            base.Transform(a);
            return RetryTarget.Transform(a);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CopyTo(CloneContext a, CodeModel.CodeNode b)
        {
            ((RetryingScopedDelegate)b).RetryTarget = a.GetOrClone(RetryTarget);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object Accept(App.Visitors.NodeVisitor a)
        {
            // this has the static type RetryingScopedDelegate, so overload resolution picks the
            // visitor's most specific Visit overload.
            return a.Visit(this);
        }

        /// <summary>
        /// Wraps the block retryTarget, the statement standing at location.
        /// </summary>
        public RetryingScopedDelegate(App.Tree.LayoutNode retryTarget, Context.SourceLocation location)
        {
            RetryTarget = retryTarget;
            Target = location;
        }
    }
}
