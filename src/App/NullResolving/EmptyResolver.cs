/*
 * Completion source that binds nothing and never yields an expression.
 */
using UnityEngine;
using BepInEx;
using App.NullResolving;

namespace App.NullResolving
{
	class EmptyResolver : Completion.StringCompletionSource
	{
			protected override void Bind(LfCKQxlS38jLdna0WE4.CloneContext context, Trees2.Expression2 descriptor)
			{
			}

			public override Trees2.Expression2 Evaluate(Data.Options.OptionSet descriptor)
			{
					// Every call throws here, carrying an empty message list, so no expression is
					// returned.
					throw new y5lotm2WBY9Bo6PSTC6.MultiMessageException("", new string[0]);
			}
	}
}
