/*
 * The parser's statement built from a block (its scope node) and the place it was written.
 * Its checking and emission are not written yet (no file of the first commit holds them): they stop
 * with NotSupportedException where they are met.
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace O0mtt44eDN554HMtcWN
{
    internal class khVG3G4cZgXtiISAqgi : CodeNode
    {
        private App.Tree.LayoutNode block;

        public khVG3G4cZgXtiISAqgi(App.Tree.LayoutNode block, Context.SourceLocation location)
        {
            this.block = block;
            Target = location;
        }

        protected override bool TryMatch(CanHandleContext matchContext)
        {
            throw new System.NotSupportedException(GetType().FullName);
        }

        protected override void EmitBody(ILWriter writer)
        {
            throw new System.NotSupportedException(GetType().FullName);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            ((khVG3G4cZgXtiISAqgi)target).block = (App.Tree.LayoutNode)block.Clone(cloneContext);
        }
    }
}
