/*
 * Common base for the break and continue emitters. Each subclass stores its jump target in
 * CurrentEmitter before calling Condition here. Condition reports an error and fails when no
 * target was found, and otherwise processes the target's layout node.
 */
using App.Tree;
using TreeCloning;
using CodeModel;
using Conditionals;
using Emitting;
using Messages;
using Visitation;

namespace Weaving.Emitters.Base
{
    public abstract class EmitterBase : BranchStatement
    {
        /// <summary>
        /// Target set by a subclass's Condition; null means no enclosing target was found.
        /// </summary>
        protected Emitter CurrentEmitter;

        protected EmitterBase(global::Context.SourceLocation location)
        {
            Target = location;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool CanRun()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CopyTo(CloneContext context, CodeNode target)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool Condition(EmitContext context)
        {
            if (CurrentEmitter == null)
            {
                // Returning false after reporting error 139 stops the statement, so EmitBody never
                // dereferences a null target.
                context.GetSiblingCursor().Report(139, Target, StringTable.Get(188662));
                return false;
            }

            // A target whose node is not a LayoutNode passes the check without its list being
            // processed.
            LayoutNode node = CurrentEmitter.GetNode() as LayoutNode;
            if (node != null)
            {
                ProcessList(context, node);
            }
            return true;
        }
    }
}
