/*
 * Writes messages to Output and works out, for a parser state number, which token numbers are
 * valid there and what their display names are. WriteText and WriteFormatted print one line per
 * message, and they add a list of argument strings only when depth2 is positive. BuildSymbolIndex
 * reads two per-state offsets into a shared check table and collects every token whose check entry
 * matches. BuildSymbolNames turns those token numbers into names. ForwardRequest and PassThrough
 * simply delegate or return their input.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using App.Traversal;
using App.Tree;
using ArgumentLexing;
using TokenSources;
using Binding;
using Diagnostics.Reporting;
using DocumentTree;
using Emit.Generated;
using Generated.Proxies;
using Signatures;
using Tuples;
using AccessModes;
using TypeContainers;
using Buffers;
using Checksums;
using Data.Options;
using Hashing;
using Matching;
using PropertyDeclarationBases;
using Reporting;
using Sinks;

namespace Scripting.Runtime
{
    internal partial class StackMachine
    {
        private static readonly object StateLock;
        private static readonly object BufferLock;
        private static readonly object OutputLock;
        private Hosting.BindingScope currentScope;
        private ArrayType Owner;
        private ProxyTypeBase TypeBuilderRef;
        private CodeLengthSet outputQueue;
        private WindowBuffer symbolTable;
        private MatchRecord codeLengths;
        private ChecksumCalculator bitReader;
        private LayoutNode Scope;
        private BindingGroup actionQueue;
        private SecuredProxyType matchFinder;
        private MemberBinder checksumState;
        private MethodSignature PendingAttributes;
        private bool isFinished;
        private bool isHeaderRead;
        private Stack<object> stateStack;
        /// <summary>
        /// When this is positive, WriteFormatted appends its argument list; at zero or below, only
        /// the plain text is written.
        /// </summary>
        private int depth2;
        public bool IsVerbose;
        private readonly ResourceNode encodingOptions;
        private string keyName;
        private string pagePath;
        private string label;
        private StackMachine.ExecutionState state;
        private bool hasPending;
        public ReportSink CurrentType;
        public OptionSet Options;
        private bool? pendingFlag;
        private Stack<ErrorReporter> ScopeStack;
        private static int NameCounter;
        private ModuleCompilation.EmitContext MetadataBuilder;
        private readonly CompilationContexts.Binder Resolver;
        private readonly AccessMode accessMode;
        private readonly bool isCached;
        private readonly DispatchQueue Options2;
        private readonly DiagnosticSink diagnostics;
        private List<Argument> children;
        private ValueResolver resolver;
        private List<Pair<ModifierFlags.ModifierFlags, Context.SourceLocation>> pendingItems;
        private Stack<Context.SourceLocation> typeStack;
        public TextWriter Output;
        public int IndentLevel;
        /// <summary>
        /// Indexed by token number. A null entry keeps that token out of the lists built by
        /// BuildSymbolIndex.
        /// </summary>
        protected static readonly string[] DefaultMessageNames;
        private int expectingState;
        protected int limit;
        private static int[] offsets;
        private static object[] sharedValues;
        protected bool isOpen;
        private object[] operandStack;
        private object result;
        private int depth;
        private int stackTop;
        private static readonly short[] lengthTable;
        private static readonly short[] distanceTable;
        private static readonly short[] literalTable;
        protected static readonly short[] BaseLengths;
        /// <summary>
        /// Indexed by parser state, this gives a base offset into CheckTable for the first scan in
        /// BuildSymbolIndex; zero means the scan is skipped.
        /// </summary>
        protected static readonly short[] ExtraBits;
        /// <summary>
        /// Second per-state base offset into CheckTable, read the same way as ExtraBits.
        /// </summary>
        protected static readonly short[] DistanceBase;
        protected static readonly short[] CodeOrder;
        protected static readonly short[] ReverseMap;
        /// <summary>
        /// Token t counts as valid at base offset o only when CheckTable[o + t] equals t.
        /// </summary>
        protected static readonly short[] CheckTable;
        private ArgumentLexer tokenSource;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteText(string text)
        {
            // Passing null args always takes the plain single-line branch of WriteFormatted.
            WriteFormatted(text, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteFormatted(string text, string[] args)
        {
            // A null or empty args array falls through to the plain branch, so no separator text
            // is ever written without arguments after it.
            if (depth2 > 0 && args != null && args.Length > 0)
            {
                Output.Write(text + Messages.StringTable.XXj41KveaYT(44352));

                for (int i = 0; i < args.Length; i++)
                {
                    Output.Write(Messages.StringTable.XXj41KveaYT(514) + args[i]);
                }

                // Ends the line after all the arguments have been written on it.
                Output.WriteLine();
            }
            else
            {
                Output.WriteLine(text);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int[] BuildSymbolIndex(int clevel) {
            int count = 0;
            var found = new bool[DefaultMessageNames.Length];

            int offset = ExtraBits[clevel];
            if (offset != 0)
            {
                // A negative offset starts t at -offset, so offset + t is never negative. For
                // example, with offset -3 the scan begins at t = 3 and checks index 0.
                for (int t = (offset < 0) ? -offset : 0; t < DefaultMessageNames.Length && offset + t < ReverseMap.Length; t++)
                {
                    // found[t] removes duplicates within and across both scans. For example, if
                    // token 2 matches in both, it is counted once.
                    if (CheckTable[offset + t] == t && !found[t] && DefaultMessageNames[t] != null)
                    {
                        count++;
                        found[t] = true;
                    }
                }
            }

            offset = DistanceBase[clevel];
            if (offset != 0)
            {
                for (int t = (offset < 0) ? -offset : 0; t < DefaultMessageNames.Length && offset + t < ReverseMap.Length; t++)
                {
                    if (CheckTable[offset + t] == t && !found[t] && DefaultMessageNames[t] != null)
                    {
                        count++;
                        found[t] = true;
                    }
                }
            }

            // The result is sized from count, so a state with no matches gives an empty array, not
            // null.
            var indices = new int[count];
            // Compacts the flags into token numbers in ascending order; the loop stops once count
            // entries are filled.
            for (int n = 0, t = 0; n < count; t++)
            {
                if (found[t])
                {
                    indices[n++] = t;
                }
            }

            return indices;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string[] BuildSymbolNames(int clevel) {
            var rules = BuildSymbolIndex(clevel);
            var tokens = new string[rules.Length];

            for (var i = 0; i < tokens.Length; ++i)
            {
                // Names keep the ascending token order of BuildSymbolIndex, and none are null
                // because null names were filtered there.
                tokens[i] = DefaultMessageNames[rules[i]];
            }

            return tokens;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal object ForwardRequest(LexerBase a, object b)
        {
            // Only a is used; b is ignored.
            return Interpret(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected object PassThrough(object a) {
            // Returns the same reference it was given, including null.
            return a;
        }
    }
}
