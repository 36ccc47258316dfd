/*
 * Constructors of a named binding: from its name, source and location, or from a source alone, in
 * which case it has no name of its own yet.
 */
namespace TupleLiteralElements
{
    using Context;
    using ExpressionModel;

    public partial class Binding4
    {
        public Binding4(string name, Expression2 source, SourceLocation kind)
        {
            this.name = name;
            this.source = source;
            this.kind = kind;
        }

        public Binding4(Expression2 source) : this(null, source, source.GetLocation())
        {
        }
    }
}
