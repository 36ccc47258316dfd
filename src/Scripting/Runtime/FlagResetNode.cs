/*
 * The parser's statement that ends an iterator (yield break), at the place it was written.
 * It is checked and written inside the MoveNext of the iterator class (OwnerType writes the
 * lowering: the state, the resume points and MoveNext's answer).
 */
using CodeModel;
using ILWriting;
using TreeCloning;
using FlowAnalysis;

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
            IteratorMethods.OwnerType.EmitYieldBreak(writer);
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            // The statement has no parts: the clone's place was copied with the node.
            target.Target = Target;
        }
    }
}
