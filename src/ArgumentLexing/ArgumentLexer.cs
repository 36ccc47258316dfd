/*
 * Splits console command text into tokens, keeping position, line and nesting state in instance
 * fields while static tables map keyword names to values. PushState snapshots the reading state
 * onto a stack, and each snapshot must later be popped by exactly one RestoreState, which rewinds
 * the reader for backtracking, or DiscardState, which keeps the lookahead. Keyword tables are
 * filled through InsertKeyword, which files names by their length and then by their first
 * character.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using AssetPackaging;
using DocumentTree;
using BufferedReaders;
using ItemRegistry;
using NameExpressions;
using Sinks;
using TokenSources;

namespace ArgumentLexing;

internal partial class ArgumentLexer : LexerBase {
    private readonly BufferedStreamReader reader;
    private readonly ResourceNode options;
    private readonly CompilationContexts.Binder factory;
    private readonly DiagnosticSink errors;
    private AssetEntry currentToken;
    private Context.SourceLocation currentKind;
    private int position;
    private int lineNumber;
    private int columnStart;
    private int depthCount;
    private int currentState;
    private readonly int bufferSize;
    private bool skipping;
    private bool inString;
    private bool ready;
    private bool closed;
    private List<Context.SourceLocation> nodes;
    private int nestingLevel;
    private readonly bool strict;
    private readonly ParseMode mode;
    public int Line;
    internal bool AtEnd;
    public int Column;
    public bool HasValue;
    public bool IsEmpty;
    public int Offset;
    public bool IsNumber;
    public bool IsString;
    public bool IsBoolean;

    private int tokenStart;
    private int tokenLength;
    private Stack<bool> flagStack;
    public bool IsDone;
    private StringBuilder textBuilder;
    private WriteMode scope;
    private bool escaped;
    private bool inComment;
    private bool sawDecimal;
    private static readonly DirectiveTable<int>[][] NumericTables;
    private static readonly DirectiveTable<DirectiveKind>[][] DirectiveTables;
    private static readonly HashSet<string> DirectiveNames;
    private static readonly NumberStyles NumberParseStyles;
    private static readonly NumberFormatInfo InvariantFormat;
    private static readonly char[] SeparatorChars;
    private static readonly char[] TrimChars;
    private static readonly char[] OperatorChars;
    private static readonly char[] PunctuationChars;
    private static readonly char[] DelimiterChars;
    private static readonly char[] SpecialChars;
    private static readonly char[] WhitespaceChars;
    public bool AllowTrailing;
    internal int kind;
    private object parsedValue;
    private Stack<int> indexStack;
    private readonly char[] buffer;
    private readonly Dictionary<char[], string>[] stringCache;
    private readonly char[] digitBuffer;
    private int charCount;
    private char[] tempChars;
    /// <summary>
    /// Holds snapshots for lookahead, most recent on top, so nested PushState calls unwind in
    /// reverse order.
    /// </summary>
    private Stack<SavedState> stateStack;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetSkipping() {
        return skipping;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSkipping(bool value) {
        skipping = value;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetInString() {
        return inString;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetInString(bool value) {
        inString = value;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetReady() {
        return ready;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetReady(bool value) {
        ready = value;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public WriteMode GetScope() {
        return scope;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetScope(WriteMode value) {
        // Storing the default mode first clears pending data and output, so leftover text never
        // carries into the new scope.
        if (value == default(WriteMode)) {
            ClearPending();
            ResetOutput();
        }
        scope = value;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddNode(Context.SourceLocation location) {
        var list = nodes;
        if (list == null) {
            list = new List<Context.SourceLocation>();
            nodes=list;
        }
        list.Add(location);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ContainsKey(KeyedEntry entry) {
        // A lexer that has never added a node answers false without allocating the list.
        return nodes != null && nodes.Contains(entry.GetLocation());
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetPosition() {
        return position;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PushState() {
        stateStack.Push(new SavedState(this));
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RestoreState() {
        // Pop throws InvalidOperationException when no matching PushState is on the stack.
        SavedState state = stateStack.Pop();
        // The reader is moved back first, so reading resumes at the character where the snapshot
        // was taken, matching the restored counters below.
        reader.Position = state.ReaderPosition;
        position = state.Position;
        lineNumber = state.LineNumber;
        columnStart = state.ColumnStart;
        currentKind = state.CurrentKind;
        kind = state.Kind;
        depthCount = state.DepthCount;
        indexStack = state.IndexStack;
        nestingLevel = state.NestingLevel;
        tokenStart = state.TokenStart;
        tokenLength = state.TokenLength;
        flagStack = state.FlagStack;
        currentState = state.CurrentState;
        parsedValue = state.ParsedValue;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DiscardState() {
        // Drops the newest snapshot without touching current state, committing whatever was read
        // since the matching PushState.
        stateStack.Pop();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void RegisterIntKeyword(object name, int value) {
        // The names set ignores duplicates, but every call still appends a new table entry for the
        // name.
        DirectiveNames.Add((string) name);
        InsertKeyword(NumericTables, name, value);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void RegisterValueKeyword(object name, DirectiveKind value) {
        // Unlike integer keywords, these names are not added to DirectiveNames.
        InsertKeyword(DirectiveTables, name, value);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void InsertKeyword<T>(object tables, object name, T value) {
        int length = ((string) name).Length;
        // Each length's bucket array is created only when the first name of that length arrives.
        if (((object[])tables)[length]==null) {
            ((object[])tables)[length]=new DirectiveTable<T>[28];
        }
        int idx = ((string) name)[0] - 95;
        // A name that no identifier can spell (the string table's "[index]" placeholders begin
        // with '[') has no bucket; it is not filed, so looking it up fails as for any unknown word.
        if (idx < 0 || idx >= 28) {
            return;
        }
        var entry = (DirectiveTable<T>)((object[])((object[])tables)[length])[idx];
        if (entry==null) {
            ((object[])((object[])tables)[length])[idx]=new DirectiveTable<T>((string) name, value);
            return;
        }
        // Names sharing a length and first character form a chain, and a new entry is appended at
        // the tail, so entries stay in registration order and a duplicate name is added again
        // instead of replacing the first.
        while (entry.Next!=null)
            entry=entry.Next;
        entry.Next=new DirectiveTable<T>((string) name, value);
    }
}
