/*
 * Completion source keeping an expression, typed prefix and type group for path suggestions.
 */
using UnityEngine;
using BepInEx;
using App.Resolving;

namespace App.Resolving
{
	class PathResolver : Completion.StringCompletionSource
	{
			private ExpressionModel.Expression2 inner;
			private string prefix;
			private TypeArgumentLists.TypeGroup typeGroup;

			/// <summary>
			/// Drops the first prefix.Length characters, so z must be at least that long.
			/// </summary>
			private string StripPrefix(string z) => z.Substring(prefix.Length);

			/// <summary>
			/// The expression whose members are completed, the word typed so far after it (null
			/// when nothing is typed yet) and where the completion stands.
			/// </summary>
			public PathResolver(ExpressionModel.Expression2 inner, string prefix, Context.SourceLocation location) : base(location)
			{
				this.inner = inner;
				this.prefix = prefix;
			}
	}


}
