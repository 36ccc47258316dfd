/*
 * A list of named values given to an owner, as in the named arguments of an attribute: each item
 * carries a name and its value, and the list keeps the owner it belongs to and where it was written.
 */
using System.Collections.Generic;
using Ast;
using Context;
using ExpressionModel;

namespace Syntax.Initializers
{
    public class ListInitializerNode : Expression2
    {
        private readonly List<ListItem> items;
        private readonly object owner;

        public ListInitializerNode(List<ListItem> items, object owner, SourceLocation location)
        {
            this.items = items;
            this.owner = owner;
            this.location = location;
        }
    }
}
