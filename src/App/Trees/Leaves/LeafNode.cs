/*
 * The outermost lookup scope, the unnamed global namespace. Errors about names missing from it
 * mention no enclosing namespace.
 */
using NamespaceScopes;

namespace App.Trees.Leaves
{
    public class LeafNode : LookupScope
    {
    }
}
