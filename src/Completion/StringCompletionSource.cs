/*
 * Base for completion handlers that produce string suggestions. It offers a shared prefix matcher
 * and gives the handler hooks neutral defaults: no prefix-only support, no result expression, and
 * empty Initialize and Finish.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Data.Options;
using ILWriting;
using ExpressionModel;

namespace Completion
{
    internal abstract class StringCompletionSource : StatementExpressions.BaseHandler
    {
        /// <summary>
        /// Appends each non-null candidate that starts with prefix, adding only the text after the
        /// prefix, and a null prefix accepts every candidate whole. Example: prefix "pl" with
        /// "player" and "plane" adds "ayer" and "ane". A candidate is skipped when results already
        /// holds its full text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddMatchingStrings(List<string> results, object prefix, IEnumerable<string> candidates)
        {
            foreach (var text in candidates)
            {
                if (text != null && (prefix == null || text.StartsWith((string) prefix)) && !results.Contains(text))
                {
                    if (prefix != null)
                    {
                        results.Add(text.Substring(((string) prefix).Length));
                    }
                    else
                    {
                        results.Add(text);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool SupportsPrefixOnly()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Expression2 VisitCallSite(OptionSet options)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Initialize(ILWriter writer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Finish(ILWriter writer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected StringCompletionSource()
        {
        }

        protected StringCompletionSource(Context.SourceLocation location)
        {
            this.location = location;
        }
    }
}
