/*
 * The node kind for a reference the parser builds from a place alone (no operand). The visitor
 * (App.Visitors.NodeVisitor) has a handler for it; its binding is not written yet (no file of the
 * first commit holds it).
 */
namespace NameReferences
{
    public class NameReference : global::Trees2.Expression2
    {
        public NameReference(Context.SourceLocation location)
        {
            this.location = location;
        }
    }
}
