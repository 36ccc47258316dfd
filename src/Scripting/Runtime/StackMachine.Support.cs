/*
 * What the parser's other files call on it and no file of the first commit holds: its
 * construction over one source, Run (the entry point: tokenize and parse one source), the
 * tokenizer under the names the reductions reach it by, the reports that the reductions make, and
 * the opening and closing of a declared type. A report that names a construct the compilation's
 * language level does not take goes through the sink's feature report (BIf4BrTKSsW), as
 * ConstantResolver's does; the reductions call it under several names.
 */
using System.Collections.Generic;
using ArgumentLexing;
using Context;
using DocumentTree;
using Emit.Generated;
using BufferedReaders;
using Hashing;
using Markers;
using Sinks;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        /// <summary>
        /// The operand stack kept between calls of Interpret when isOpen is set, beside offsets
        /// (the state stack).
        /// </summary>
        private static object[] zBrcoFVMbA;

        /// <summary>
        /// The state the last fresh syntax error was met in; BuildMessage lists the tokens it
        /// would have taken.
        /// </summary>
        private int errorState;

        /// <summary>
        /// A parser over one source: reader gives its text, file is the source's top scope (the
        /// declarations found are added to it and to its module), diagnostics takes the syntax
        /// errors, and state holds the caches that the tokenizers of one compilation share.
        /// </summary>
        public StackMachine(BufferedStreamReader reader, ResourceNode file, DiagnosticSink diagnostics, HashState state)
        {
            this.diagnostics = diagnostics;
            encodingOptions = file;
            Owner = file;
            currentScope = file;
            MetadataBuilder = file.GetOwner();
            Resolver = MetadataBuilder;
            Options2 = Resolver.GetCompilerSettings();
            accessMode = Options2.Version;
            // Documentation comments are gathered only when a documentation file is written.
            isCached = Options2.DocumentationFile != null;
            children = state.Entries;
            resolver = state.Options;
            stateStack = new Stack<object>();
            tokenSource = new ArgumentLexer(reader, file, Resolver, diagnostics, state);
        }

        /// <summary>
        /// Parses the whole source. What Interpret throws (a syntax error it cannot recover from)
        /// reaches the caller.
        /// </summary>
        public void Run()
        {
            Interpret(tokenSource);
        }

        private ArgumentLexer GetLexer()
        {
            return tokenSource;
        }

        private ArgumentLexer Wlwcbp0TAf()
        {
            return tokenSource;
        }

        /// <summary>
        /// Reports that the construct named by feature is not available at the compilation's
        /// language level; the node is built all the same.
        /// </summary>
        private void ReportFeatureNotAvailable(SourceLocation location, string feature)
        {
            diagnostics.BIf4BrTKSsW(Resolver, location, feature);
        }

        private void ReportUnsupportedFeature(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);
        private void ReportFeatureUnavailable(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);
        private void RaiseError(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);
        private void ReportNotAllowed(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);
        private void ReportMessage(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);
        private void ReportUnexpected(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);
        private void ReportUnsupported(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);
        private void WarnUnsupported(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);
        private void ReportErrorAt(SourceLocation location, string feature) => ReportFeatureNotAvailable(location, feature);

        /// <summary>
        /// A warning raised against the module, its text naming what it is about.
        /// </summary>
        private void ReportWarning(SourceLocation location, string text)
        {
            diagnostics.AddWarning(Resolver, location, text);
        }

        /// <summary>
        /// A keyword other than the one the rule needs was written.
        /// </summary>
        private void ReportMismatch(SourceLocation location, string expected)
        {
            diagnostics.Report(1003, location, expected);
        }

        /// <summary>
        /// A lone ';' stands where a statement body was expected and a block follows it.
        /// </summary>
        private void WarnEmptyStatement(SourceLocation location)
        {
            diagnostics.Warning(642, 3, location, string.Empty);
        }

        private void MarkEmptyBody(SourceLocation location) => WarnEmptyStatement(location);
        private void ReportRedundantCast(SourceLocation location) => WarnEmptyStatement(location);
        private void ReportMissingOperand(SourceLocation location) => WarnEmptyStatement(location);

        /// <summary>
        /// Unsafe code met while the compilation does not allow it.
        /// </summary>
        private void ReportUnsafeNotAllowed(SourceLocation location)
        {
            diagnostics.Report(227, location, string.Empty);
        }

        private void ReportUnsupported(SourceLocation location) => ReportUnsafeNotAllowed(location);

        /// <summary>
        /// A named argument that other arguments follow, at a language level that wants named
        /// arguments last.
        /// </summary>
        private void ReportSentinelNotLast(Sentinel argument)
        {
            diagnostics.Report(1738, argument.GetLocation(), "{0}", argument.Name);
        }

        /// <summary>
        /// A syntax error at a place the tokenizer gives, apart from the parser's own recovery.
        /// </summary>
        private void ReportSyntaxError(SourceLocation location)
        {
            diagnostics.Report(1525, location, string.Empty);
        }

        private void ReportUncodedError(SourceLocation location, string text)
        {
            diagnostics.ReportUncodedError(location, text);
        }

        /// <summary>
        /// The documentation text the tokenizer gathered for the declaration being built.
        /// </summary>
        private string TakeDocumentationComment()
        {
            return tokenSource.TakeDocumentationComment();
        }

        /// <summary>
        /// Opens a declared type: it becomes a member of the current container and the container
        /// that the following members go to.
        /// </summary>
        private void PushCurrentType(ProxyTypeBase type, object unused)
        {
            Owner.AddDeclaredType(type);
            Owner = TypeBuilderRef = type;
        }

        /// <summary>
        /// Closes the type being built: its enclosing container becomes current again, and the
        /// closed type is returned.
        /// </summary>
        private ProxyTypeBase PopCurrentType()
        {
            ProxyTypeBase closed = TypeBuilderRef;
            Owner = closed.EnclosingContainer;
            TypeBuilderRef = Owner as ProxyTypeBase;
            return closed;
        }

        private object lEGstOIlmi()
        {
            return PopCurrentType();
        }
    
        private void RegisterMember(ProxyTypeBase declaration, object unused) => PushCurrentType(declaration, unused);

        /// <summary>
        /// A token value taken as it is (PassThrough under the names these reductions use).
        /// </summary>
        private object Unwrap(object value) => PassThrough(value);
        private object kqksEHk5qq(object value) => PassThrough(value);

        /// <summary>
        /// A declarator of a by-reference variable written without an initializer (as ResetSource
        /// reports for the first one), at the place the tokenizer has reached.
        /// </summary>
        private void ValidateTarget(SymbolModel.SymbolEntry symbol)
        {
            diagnostics.Report(8174, tokenSource.GetLocation(), Messages.StringTable.Get(57912));
        }

        /// <summary>
        /// The value of a rule whose helper no file of the first commit holds: the rule keeps the
        /// value Interpret gave it before the switch, as a rule with no case does.
        /// </summary>
        private object GetDefaultValue()
        {
            return result;
        }
    }
}
