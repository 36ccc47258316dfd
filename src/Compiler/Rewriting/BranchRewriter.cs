/*
 * A stateless code node whose body gets a label from the writer, passes it back, then emits a
 * short branch (Br_S) to that label.
 */
using System.Reflection.Emit;
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;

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

        protected override bool TryMatch(Visitation2.CanHandleContext a)
        {
            return true;
        }

        public BranchRewriter()
        {
        }
    }
}
