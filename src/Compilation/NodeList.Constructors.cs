/*
 * Constructors of the argument list and of its scoped variant.
 */
using System.Collections.Generic;
using Ast;
using Deferral;

namespace Compilation
{
    public partial class NodeList
    {
        public NodeList(int capacity)
        {
            items = new List<ListItem>(capacity);
        }

        private sealed partial class ScopedNodeList
        {
            /// <summary>
            /// Takes over a copy of the source's items, so wrapping them in deferred items leaves
            /// the source list as it was.
            /// </summary>
            public ScopedNodeList(NodeList source) : base(new List<ListItem>(source.items))
            {
                deferred = new List<DeferredItem>();
            }
        }
    }
}
