/*
 * Constructor of the element access: the expression indexed, the index list, and the location of
 * the brackets.
 */
namespace App.Lookup
{
    public partial class ProxyNode
    {
        public ProxyNode(ExpressionModel.Expression2 inner, Compilation.NodeList context, Context.SourceLocation location)
        {
            Inner = inner;
            Context = context;
            this.location = location;
        }
    }
}
