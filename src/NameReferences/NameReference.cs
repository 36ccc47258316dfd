/*
 * goto default; as the parser builds it: the place it was written. Checking takes the enclosing
 * switch (153 outside one), which checks that it has a default label once all its labels have
 * registered (159 when it has none); emitting jumps to that label (leave out of a protected
 * region). Control never goes on after it.
 */
using System.Reflection.Emit;
using CodeModel;
using ILWriting;
using TreeCloning;
using Reachability;
using Visitation;

namespace NameReferences
{
    public class NameReference : Conditionals.BranchStatement
    {
        private Emitting.IEmitState owner;

        public NameReference(Context.SourceLocation location)
        {
            Target = location;
        }

        protected override bool CanRun()
        {
            return true;
        }

        protected override bool Condition(EmitContext context)
        {
            owner = context.GetEmitState();
            if (owner == null)
            {
                context.GetSiblingCursor().Error(153, Target, "");
                return false;
            }
            owner.AddJump(this);
            return true;
        }

        protected override void EmitBody(ILWriter writer)
        {
            writer.Emit(Enabled ? OpCodes.Leave : OpCodes.Br, owner.GetDefaultLabel().GetOrDefineLabel(writer));
        }

        public override ExpressionNode Transform(ExpressionNode state)
        {
            base.Transform(state);
            return ExpressionNode.CreateEmpty();
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            ((NameReference)target).owner = null;
        }

        public override object Accept(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
