/*
 * Runs one console command from start to finish. RunCommand casts the raw arguments to a string
 * array and the output to a TextWriter, then parses them into a queue. An executor runs that queue
 * through a binder that writes to the same output. Reset always runs afterwards. Alongside sit a
 * node that takes its type from the current frame's owner, a placeholder that compiles to a stored
 * LINQ expression, and a visitor that merges options.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Abstractions;
using CompilationContexts;
using CommandRunner;
using Context;
using Data.Options;
using ModelTypes;
using Diagnostics.Reporting;
using ExpressionNodes;
using Flags;
using DiagnosticPrinters;
using AddressableValues;
using MemberContexts;
using Sinks;
using StateTransitions;
using ExpressionModel;
using Typing;
using VisitableNodes;

namespace CommandRunner
{
    internal class CommandHost : MarshalByRefObject
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool RunCommand(object args, object output)
        {
            try
            {
                DispatchQueue queue = new CommandParser((TextWriter)output).Parse((string[])args);
                if (queue == null)
                {
                    return false;
                }
                return new CommandExecutor(new Binder(queue, new RewriterBase((TextWriter)output))).Execute();
            }
            finally
            {
                // Runs on the early false return and on exceptions alike, so no per-run state
                // reaches the next command.
                Reset();
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static int[] SharedCodes() => DiagnosticSink.Codes;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void Reset() => Reset(true);

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void ResetPartial() => Reset(false);

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void Reset(bool full_flag)
        {
            SourceLocation.Reset();
            if (full_flag)
            {
                ErrorReporter.ReporterState.Reset();
                ResultCache.Reset();
            }
        }
    }
}
namespace ExpressionNodes
{
    internal class PlaceholderExpression : Expression2, IVisitable, IStateTracked, BoxingSite
    {
        private readonly ScopeInfo scope;
        private bool visited;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool GetVisited() => visited;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SetVisited(bool value) => visited = value;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public ScopeInfo GetScope() => scope;
        /// <summary>
        /// A placeholder cannot be reduced; asking whether it can, or trying to, throws
        /// NotSupportedException.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override bool CanReduce() => throw new NotSupportedException();
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override Expression2 Reduce(OptionSet options) => throw new NotSupportedException();

        /// <summary>
        /// Visiting and rebinding return the node unchanged, so the placeholder survives rewrites
        /// intact.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override Expression2 VisitExpression(OptionSet options) => this;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override Expression2 Rebind(OptionSet options, Expression2 replacement) => this;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public System.Linq.Expressions.Expression ToExpression(BitFlags flags, Expression2 target) => scope.expression;
        /// <summary>
        /// Unlike ToExpression, which returns the scope's expression as is, this wraps it in a
        /// Convert to ResultType's CLR type.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override System.Linq.Expressions.Expression ToLinqExpression(BitFlags flags) => System.Linq.Expressions.Expression.Convert(scope.expression, ResultType.GetClrType());

        /// <summary>
        /// The value lives only in the scope's LINQ expression, so the placeholder has no IL
        /// value or address to emit.
        /// </summary>
        public void EmitWithTarget(ILWriting.ILWriter writer, VarianceAndAddressFlags.EmitFlags flags) => throw new NotSupportedException();

        public class ScopeInfo
        {
            public TypeInfo initialState;
            public TypeInfo currentState;
            public System.Linq.Expressions.Expression expression;
        }
    }
}
namespace ExpressionReducers
{
    internal class TransitionVisitor : ExpressionVisitor
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override Expression2 VisitExpression(OptionSet options)
        {
            // Merges the incoming options into the existing ones before marking the node visited.
            Options = Options.Combine(options);
            State = EmitState.Visited;
            return this;
        }

        /// <summary>
        /// The options merged from every visit so far.
        /// </summary>
        public OptionSet Options;
    }
}
