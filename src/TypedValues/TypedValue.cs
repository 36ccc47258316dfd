/*
 * goto label; as the parser builds it: the label's name and the place it was written. Checking
 * finds the label (Scopes.ScopeEntry) that the body declares under the name (159 when there is
 * none) and checks the jump against the blocks it leaves, as break and continue do; emitting
 * jumps to its IL label (leave out of a protected region). Control never goes on after it.
 */
using System.Reflection.Emit;
using CodeModel;
using ILWriting;
using TreeCloning;
using Reachability;
using Visitation;

namespace TypedValues
{
    public class TypedValue : Conditionals.BranchStatement
    {
        private readonly string name;

        private Scopes.ScopeEntry entry;

        public TypedValue(string name, Context.SourceLocation location)
        {
            this.name = name;
            Target = location;
        }

        public string GetName()
        {
            return name;
        }

        protected override bool CanRun()
        {
            return true;
        }

        protected override bool Condition(EmitContext context)
        {
            entry = context.Reference == null ? null : context.Reference.Resolve(name);
            if (entry == null)
            {
                context.GetSiblingCursor().Error(159, Target, "{0}", name);
                return false;
            }
            entry.MarkReferenced();
            ProcessList(context, entry.GetScope());
            return true;
        }

        protected override void EmitBody(ILWriter writer)
        {
            writer.Emit(Enabled ? OpCodes.Leave : OpCodes.Br, entry.GetLabel(writer));
        }

        public override ExpressionNode Transform(ExpressionNode state)
        {
            base.Transform(state);
            return ExpressionNode.CreateEmpty();
        }

        protected override void CopyTo(CloneContext cloneContext, CodeNode target)
        {
            ((TypedValue)target).entry = null;
        }

        public override object Accept(App.Visitors.NodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
