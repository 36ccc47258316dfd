/*
 * A declaration the parser builds for a statement that binds one variable (its type expression and
 * the variable's binding); it checks and emits as the declaration it is (App.Traversal.
 * BindingGroup). The visitor (App.Visitors.NodeVisitor) has a handler for it.
 */
namespace BoundEntries
{
    public class BoundEntry : global::App.Traversal.BindingGroup
    {
        public BoundEntry(Syntax.ExpressionNode type, BindingNodes.BindingNode target) : base(type, target)
        {
        }
    }
}
