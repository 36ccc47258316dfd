/*
 * Proxy with no added behaviour; it resolves and emits exactly as ProxyBase, using the range type
 * directly.
 */
using System.Runtime.CompilerServices;

using Compilation;
using ProxyCore;

namespace ProxyAlternate
{

    internal class ProxyVariant : ProxyBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProxyVariant(NodeList nodes, Context.SourceLocation location) : base(nodes, location)
        {
        }
    }

}
