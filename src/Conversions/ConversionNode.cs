/*
 * The node kind for a conversion written in source. The visitor (App.Visitors.NodeVisitor) has a handler for it; the
 * files that build and bind it are not in the build yet, so it declares no members of its own.
 */
namespace Conversions
{
    public abstract class ConversionNode : global::Trees2.Expression2
    {
    }
}
