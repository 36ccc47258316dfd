/*
 * The node kind for a statement. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace StatementNodes
{
    public abstract class StatementNode : global::CodeModel.CodeNode
    {
    }
}
