/*
 * Class-typed proxy; ProxyBase checks for this type and resolves it to the range's inner type.
 */
using System.Runtime.CompilerServices;

using Compilation;
using ProxyCore;

namespace ProxyTypes
{

    internal class ClassProxy : ProxyBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClassProxy(NodeList nodes, Context.SourceLocation location) : base(nodes, location)
        {
        }
    }

}
