/*
 * Completion source keeping the typed prefix; its Bind override ignores both the context and the
 * descriptor.
 */
using UnityEngine;
using BepInEx;
using App.MemberSearch;

namespace App.MemberSearch
{
	class MemberListResolver : Completion.StringCompletionSource
	{
			private string prefix;

			protected override void Bind(TreeCloning.CloneContext context, ExpressionModel.Expression2 descriptor)
			{
			}

			// The member name typed so far after the dot (null when none) and where it stands.
			public MemberListResolver(string prefix, Context.SourceLocation location)
				: base(location)
			{
				this.prefix = prefix;
			}
	}


}
