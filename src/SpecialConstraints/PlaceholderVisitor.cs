/*
 * An expression node whose only state is a MemberFlags handler, read back through Handler.
 */
using System.Runtime.CompilerServices;

namespace SpecialConstraints
{
    
    #nullable disable
    internal class PlaceholderVisitor : Syntax.ExpressionNode
    {
        private MemberFlags handler;

        public PlaceholderVisitor(MemberFlags handler, Context.SourceLocation location)
        {
            this.handler = handler;
            this.location = location;
        }

        // A modifier placeholder never names a type: no type and no error here.
        public override Syntax.ExpressionNode Simplify(MemberContexts.VisitContext context, bool allowUnbound) => null;
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MemberFlags Handler() => this.handler;
    }
}
