/*
 * The parser's statement that has no parts but the place it was written.
 * Its checking and emission are not written yet (no file of the first commit holds them): they stop
 * with NotSupportedException where they are met.
 */
using CodeModel;
using DQt3pIdq8jZQtE08W4t;
using LfCKQxlS38jLdna0WE4;
using Visitation2;

namespace qrWZJkHNX6M5bIq8Jvb
{
    internal class f4DbDZHF4brS4xOfAFv : CodeNode
    {
        public f4DbDZHF4brS4xOfAFv(Context.SourceLocation location)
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
