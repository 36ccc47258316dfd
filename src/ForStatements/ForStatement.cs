/*
 * The node kind for a for loop. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace ForStatements
{
    public abstract class ForStatement : global::CodeModel.CodeNode
    {
    }
}
