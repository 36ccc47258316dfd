/*
 * Something a diagnostic can be placed at and traced back to: a declared local, a reporter
 * binding, a path resolver. It gives the place to report at, the block it belongs to, whether
 * reports about it are suppressed, and, where it can be referenced from other code, a reference
 * expression to it. The defaults suit an entry that has none of these.
 */
using Context;

namespace Diagnostics
{
    public abstract class DiagnosticContext
    {
        public virtual SourceLocation GetLocation()
        {
            return SourceLocation.None;
        }

        /// <summary>
        /// Where a report about a result still to be produced is placed; by default the entry's
        /// own location.
        /// </summary>
        public virtual SourceLocation GetPendingResult()
        {
            return GetLocation();
        }

        /// <summary>
        /// The block the entry belongs to, or null when it belongs to none.
        /// </summary>
        public virtual App.Tree.LayoutNode GetNode()
        {
            return null;
        }

        public virtual bool IsSuppressed()
        {
            return false;
        }

        /// <summary>
        /// Whether CreateReference can be used.
        /// </summary>
        public virtual bool IsAvailable()
        {
            return false;
        }

        public virtual ExpressionModel.Expression2 CreateReference(Data.Options.OptionSet options, SourceLocation location)
        {
            throw new System.NotSupportedException();
        }
    }
}
