/*
 * The parser's statement that ends an iterator (yield break), at the place it was written.
 * It is checked and written inside the MoveNext of the iterator class (OwnerType writes the
 * lowering: the state, the resume points and MoveNext's answer).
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

        /// <summary>
        /// Control does not go on after it.
        /// </summary>
        protected override bool TryMatch(CanHandleContext matchContext)
        {
            return true;
        }

        protected override void EmitBody(ILWriter writer)
        {
            MNeJ8Ly4T2iNhY6X1O5.OwnerType.EmitYieldBreak(writer);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            // The statement has no parts: the clone's place was copied with the node.
            target.Target = Target;
        }
    }
}
