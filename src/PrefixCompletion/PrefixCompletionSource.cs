/*
 * Completes the word typed so far, held in Prefix, against the options' string table.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using ExpressionModel;
using MessageExceptions;
using TreeCloning;
using Completion;
using Data.Options;
using System.Collections.Generic;

namespace PrefixCompletion
{
    internal class PrefixCompletionSource : StringCompletionSource
    {
        public string Prefix;

        /// <summary>
        /// Passes Prefix and an empty list to CollectCompletionNames on the string table. It then removes
        /// duplicates from whatever the list holds, cuts Prefix off each entry, and throws
        /// MultiMessageException carrying Prefix and those remainders, so it never returns
        /// normally.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Expression2 GetCompletions(OptionSet options)
        {
            var list = new List<string>();
            options.GetStringTable().CollectCompletionNames(Prefix, list);
            throw new MultiMessageException(Prefix,
                list.Distinct().Select(new Func<string, string>(StripPrefix)).ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Apply(CloneContext context, Expression2 expression)
        {
        }

        /// <summary>
        /// Drops the first Prefix.Length characters and assumes the value begins with Prefix; with
        /// Prefix "sp", "spawn" becomes "awn".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string StripPrefix(string value)
        {
            return value.Substring(Prefix.Length);
        }

        // The word typed so far and where it stands.
        public PrefixCompletionSource(string prefix, Context.SourceLocation location)
            : base(location)
        {
            Prefix = prefix;
        }

        // Where the word stands: a member access completed after it (StackMachine) starts there.
        public Context.SourceLocation GetCandidates()
        {
            return GetLocation();
        }
    }
}
