/*
 * The node kind for a value the parser builds from a name: the name and the place it was written.
 * The visitor (App.Visitors.NodeVisitor) has a handler for it; its binding is not written yet (no
 * file of the first commit holds it).
 */
namespace TypedValues
{
    public class TypedValue : global::Trees2.Expression2
    {
        private readonly string name;

        public TypedValue(string name, Context.SourceLocation location)
        {
            this.name = name;
            this.location = location;
        }

        public override string GetName()
        {
            return name;
        }
    }
}
