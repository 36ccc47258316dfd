/*
 * The node kind for a switch. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Switches
{
    public abstract class SwitchNode : global::CodeModel.CodeNode
    {
    }
}
