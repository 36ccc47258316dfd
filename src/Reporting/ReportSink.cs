/*
 * The generated type kind the visitor (App.Visitors.NodeVisitor) walks member by member. The
 * files that build it are not in the build yet, so it declares no members of its own.
 */
namespace Reporting
{
    public abstract class ReportSink : global::Emit.Generated.ProxyTypeBase
    {
    }
}
