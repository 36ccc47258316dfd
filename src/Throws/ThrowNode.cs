/*
 * The node kind for a throw. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Throws
{
    public abstract class ThrowNode : global::CodeModel.CodeNode
    {
    }
}
