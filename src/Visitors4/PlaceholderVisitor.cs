/*
 * An expression node whose only state is a MemberFlags handler, read back through Handler.
 */
using System.Runtime.CompilerServices;

namespace Visitors4
{
    
    #nullable disable
    internal class PlaceholderVisitor : Syntax.ExpressionNode
    {
        private MemberFlags handler;
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MemberFlags Handler() => this.handler;
    }
}
