/*
 * A stateless code node whose body gets a label from the writer, passes it back, then emits a
 * short branch (Br_S) to that label.
 */
using System.Reflection.Emit;
using CodeModel;
using ILWriting;
using TreeCloning;

namespace Compiler.Rewriting
{
    internal class BranchRewriter : CodeNode
    {
        protected override void CopyTo(CloneContext a, CodeNode b)
        {
        }

        protected override void EmitBody(ILWriter a)
        {
            Label label = a.uDvWhPOw7a();
            a.oS7WuI0jvh(label);
            a.u2OWRnvA47(OpCodes.Br_S, label);
        }

        protected override bool TryMatch(FlowAnalysis.CanHandleContext a)
        {
            return true;
        }

        public BranchRewriter()
        {
        }
    }
}
