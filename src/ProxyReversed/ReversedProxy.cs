/*
 * ClassProxy subclass that takes the location before the nodes; ProxyBase's type check treats it
 * as a class proxy.
 */
using System.Runtime.CompilerServices;

using Compilation;
using ProxyTypes;

namespace ProxyReversed
{

    internal class ReversedProxy : ClassProxy
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReversedProxy(Context.SourceLocation location, NodeList nodes) : base(nodes, location)
        {
        }
    }

}
