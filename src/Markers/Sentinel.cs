/*
 * A named argument: the argument kind that carries a name. Its value is computed ahead of the call
 * like any deferred argument when the list is rewritten for it.
 */
using Context;
using Deferral;
using ExpressionModel;

namespace Markers
{
    public class Sentinel : DeferredItem
    {
        public Sentinel(Expression2 expr, string name, SourceLocation location) : base(expr, name, location)
        {
        }

        public string Name
        {
            get { return ItemName; }
        }

        public SourceLocation GetLocation()
        {
            return Location;
        }
    }
}
