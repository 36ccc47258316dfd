/*
 * The outermost lookup scope, the unnamed global namespace. Errors about names missing from it
 * mention no enclosing namespace.
 */
using VVWfsQTRl5ZQW3oEKJ1;

namespace App.Trees.Leaves
{
    public class LeafNode : LookupScope
    {
    }
}
