/*
 * A snapshot of ArgumentLexer's reading state taken by PushState, for RestoreState to go back to
 * (the lexer reads ahead to tell casts, lambdas and generic names apart). The #if stack and the
 * flag stack are copied, so directives met while reading ahead do not change the saved ones.
 */
using System.Collections.Generic;
using System.Linq;

namespace ArgumentLexing
{
    internal partial class ArgumentLexer
    {
        private class SavedState
        {
            public readonly int ReaderPosition;
            public readonly int Position;
            public readonly int LineNumber;
            public readonly int ColumnStart;
            public readonly Context.SourceLocation CurrentKind;
            public readonly int Kind;
            public readonly int DepthCount;
            public readonly Stack<int> IndexStack;
            public readonly int NestingLevel;
            public readonly int TokenStart;
            public readonly int TokenLength;
            public readonly Stack<bool> FlagStack;
            public readonly int CurrentState;
            public readonly object ParsedValue;

            public SavedState(ArgumentLexer lexer)
            {
                ReaderPosition = lexer.reader.Position;
                Position = lexer.position;
                LineNumber = lexer.lineNumber;
                ColumnStart = lexer.columnStart;
                CurrentKind = lexer.currentKind;
                Kind = lexer.kind;
                DepthCount = lexer.depthCount;
                if (lexer.indexStack != null)
                {
                    IndexStack = new Stack<int>(lexer.indexStack.Reverse());
                }
                NestingLevel = lexer.nestingLevel;
                TokenStart = lexer.tokenStart;
                TokenLength = lexer.tokenLength;
                if (lexer.flagStack != null)
                {
                    FlagStack = new Stack<bool>(lexer.flagStack.Reverse());
                }
                CurrentState = lexer.currentState;
                ParsedValue = lexer.parsedValue;
            }
        }
    }
}
