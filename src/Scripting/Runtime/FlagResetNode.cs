/*
 * The parser's statement that ends an iterator (yield break), at the place it was written.
 * Its checking and emission are not written yet (no file of the first commit holds them): they stop
 * with NotSupportedException where they are met, as the other statement kinds without them do.
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace Scripting.Runtime
{
    internal class FlagResetNode : CodeNode
    {
        public FlagResetNode(Context.SourceLocation location)
        {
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
            // The statement has no parts: the clone's place was copied with the node.
            target.Target = Target;
        }
    }
}
