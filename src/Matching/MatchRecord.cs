/*
 * The kind for the parser's code-length record. The visitor (App.Visitors.NodeVisitor) has a handler for it; the files that
 * build it are not in the build yet, so it declares no members of its own.
 */
namespace Matching
{
    public abstract class MatchRecord
    {
    }
}
