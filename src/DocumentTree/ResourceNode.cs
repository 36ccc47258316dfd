/*
 * A container node of a documentation bundle, which the visitor (App.Visitors.NodeVisitor) walks
 * child by child. The files that build it are not in the build yet, so it declares no members of
 * its own.
 */
namespace DocumentTree
{
    public abstract class ResourceNode : global::ApJBE7dUI6rwduyLZNQ.ArrayType
    {
    }
}
