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
			protected override void Bind(TreeCloning.CloneContext context, ExpressionModel.Expression2 descriptor)
			{
			}

			public override ExpressionModel.Expression2 Evaluate(Data.Options.OptionSet descriptor)
			{
					// Every call throws here, carrying an empty message list, so no expression is
					// returned.
					throw new MessageExceptions.MultiMessageException("", new string[0]);
			}
	}
}
