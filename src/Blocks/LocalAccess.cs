/*
 * Statements about a local of the block: Store declares the local that a later statement of the
 * block assigns. Locals take their slot when first written, so the declaration itself writes no IL.
 */
using CodeModel;
using ILWriting;
using TreeCloning;
using ExpressionModel;
using FlowAnalysis;

namespace Blocks
{
    public static class LocalAccess
    {
        public class Store : CodeNode
        {
            private Expression2 local;

            public Store(Expression2 local)
            {
                this.local = local;
                Target = local.GetLocation();
            }

            protected override void EmitBody(ILWriter writer)
            {
            }

            protected override void CopyTo(CloneContext cloneContext, CodeNode target)
            {
                ((Store)target).local = local.Clone(cloneContext);
            }

            protected override bool TryMatch(CanHandleContext matchContext)
            {
                return false;
            }
        }
    }
}
