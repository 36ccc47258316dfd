/*
 * Collects the compiler's numbered diagnostics and passes each, with its location and finished
 * text, to the current listener. Errors are counted; callers compare the error count before and
 * after a step to see whether it failed. The message text is a string-table format filled with
 * the arguments. The many report names are the names the callers use; they share three forms:
 * (code, location, format, args) for errors, (code, level, location, format, args) for warnings,
 * and forms without a location. Symbols named as related to the next report are held until that
 * report is made.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Context;
using Reporting;

namespace Sinks
{
    public class DiagnosticSink
    {
        /// <summary>
        /// The codes shared by every sink; no code list is kept, so it is empty.
        /// </summary>
        public static int[] Codes = new int[0];

        // The feature and scope reports name no code of their own.
        private const int UncodedReport = 0;

        private DiagnosticListener listener;
        private int errorCount;
        private readonly List<object> related = new List<object>();

        public DiagnosticSink(DiagnosticListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Installs another listener and gives back the one it replaces, so the caller can put
        /// that one back afterwards.
        /// </summary>
        public DiagnosticListener SwapListener(DiagnosticListener listener)
        {
            DiagnosticListener previous = this.listener;
            this.listener = listener;
            return previous;
        }

        public DiagnosticListener SwapReporter(DiagnosticListener listener) => SwapListener(listener);

        /// <summary>
        /// A sink for reports made within the compilation session, with its own listener and its
        /// own error count (nothing of the session is needed to pass reports on).
        /// </summary>
        public DiagnosticSink(ModuleCompilation.EmitContext session, DiagnosticListener listener) : this(listener)
        {
        }

        public int GetErrorCount() => errorCount;

        /// <summary>
        /// Finds the local or parameter called name among those declared in the body of owner, a
        /// block; context is left as it is when there is none.
        /// </summary>
        public bool TryGetContext(string name, object owner, ref Diagnostics.DiagnosticContext context)
        {
            App.Tree.LayoutNode block = owner as App.Tree.LayoutNode;
            Diagnostics.DiagnosticContext found;
            if (block == null || block.Context == null || !block.Context.TryFindName(name, block, out found))
            {
                return false;
            }
            context = found;
            return true;
        }

        /// <summary>
        /// The record of what has been reported once already (for reports made only the first
        /// time something is met).
        /// </summary>
        public ReportedSet GetReportedSet() => reported;

        private readonly ReportedSet reported = new ReportedSet();

        public class ReportedSet
        {
            private readonly HashSet<object> seen = new HashSet<object>();

            /// <summary>
            /// True when the item was met before; the first meeting records it and answers false.
            /// </summary>
            public bool SeenBefore(object item)
            {
                return !seen.Add(item);
            }
        }

        public int Qia4B8Hr96Y() => errorCount;

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private void Deliver(int code, SourceLocation location, string text)
        {
            // The listener takes no related symbols, so they go with the report they belong to.
            related.Clear();
            if (listener != null)
                listener.Report(code, location, text);
        }

        private void ErrorCore(int code, SourceLocation location, string format, object[] args)
        {
            errorCount++;
            Deliver(code, location, Format(format, args));
        }

        private void WarningCore(int code, int level, SourceLocation location, string format, object[] args)
        {
            Deliver(code, location, Format(format, args));
        }

        private void RelatedCore(object symbol)
        {
            if (symbol != null)
                related.Add(symbol);
        }

        // Errors at a location.
        public void Report(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void Error(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportError(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void AddError(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void AddFormattedError(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportMessage(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportWithArgument(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportDetailed(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportDetail(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportErrorFormat(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportErrorDetail(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportTypeError(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportFormat(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportFormatted(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportErrors(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportErrorNoArgs(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportErrorTwoArgs(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ReportErrorArgs(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ErrorFormat(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ErrorDetail(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ErrorArg(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ErrorArgs(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ErrorWithArgs(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void ErrorWithArgArray(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void t754Bqt9pBo(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void QtI4BKvky1N(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void h494BMUOpMm(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);
        public void V744BhMujCt(int code, SourceLocation location, string format, params object[] args) => ErrorCore(code, location, format, args);

        // Errors without a location.
        public void ReportGeneral(int code, string format, params object[] args) => ErrorCore(code, SourceLocation.None, format, args);
        public void aDJ4B20NUDw(int code, string format, params object[] args) => ErrorCore(code, SourceLocation.None, format, args);
        public void ReportUncodedError(SourceLocation location, string text) => ErrorCore(UncodedReport, location, text, null);

        // Warnings: those written without a level count as level 1.
        public void ReportError(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void Error(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void Report(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ReportWarning(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ReportWarning(int code, SourceLocation location, string format, params object[] args) => WarningCore(code, 1, location, format, args);
        public void Warn(int code, SourceLocation location, string format, params object[] args) => WarningCore(code, 1, location, format, args);
        public void Warning(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void WarningWithoutMessage(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ReportWithLevel(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ReportWithLevelTwoArgs(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ReportPlain(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ReportSingle(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ReportFormatted(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ct44BWC4fBr(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ltw4BFKZkYI(int code, int level, SourceLocation location, string format, params object[] args) => WarningCore(code, level, location, format, args);
        public void ReportGeneralWarning(int code, int level, string format, params object[] args) => WarningCore(code, level, SourceLocation.None, format, args);

        /// <summary>
        /// A warning raised against a scope (the warning-level settings' owner); its text names it.
        /// </summary>
        public void AddWarning(object scope, SourceLocation location, string text) => WarningCore(UncodedReport, 1, location, text, null);

        /// <summary>
        /// Reports that a feature, named by the text, is not available under the settings of the
        /// given module or compilation; the caller has checked the settings.
        /// </summary>
        public void BIf4BrTKSsW(object scope, SourceLocation location, string feature) => ErrorCore(UncodedReport, location, feature, null);
        public void ReportAt(object compilation, SourceLocation location, string feature) => ErrorCore(UncodedReport, location, feature, null);

        // Symbols (and a location) related to the report that follows.
        public void BbP4BXOnDa0(object symbol) => RelatedCore(symbol);
        public void d674BBhS6IS(object symbol) => RelatedCore(symbol);
        public void ReportRelatedSymbol(object symbol) => RelatedCore(symbol);
        public void AddRelatedSymbol(object symbol) => RelatedCore(symbol);
        public void RelateSymbol(object symbol) => RelatedCore(symbol);
        public void MarkRelated(object symbol) => RelatedCore(symbol);
        public void MarkReferenced(object symbol) => RelatedCore(symbol);
        public void MarkUsed(object symbol) => RelatedCore(symbol);
        public void MarkUnresolved(object symbol) => RelatedCore(symbol);
        public void NoteType(object symbol) => RelatedCore(symbol);
        public void Track(object symbol) => RelatedCore(symbol);
        public void ReportLocation(SourceLocation location, string name) => RelatedCore(location);
        public void AddRelated(SourceLocation location, string name) => RelatedCore(location);
    }
}
