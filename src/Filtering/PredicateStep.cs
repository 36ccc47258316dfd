/*
 * Stores a type description and answers Matches by passing the option set, the array item and that
 * stored description to Comparer.jjRfRfnHsU; two static methods give fixed true and false answers.
 */
using System.Runtime.CompilerServices;
using Data.Options;
using OverloadResolution;
using MemberExpressions;

namespace Filtering
{
	internal struct PredicateStep : CollectionNode.IPredicate
	{
		private ModelTypes.TypeInfo target;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PredicateStep(ModelTypes.TypeInfo target)
		{
			// Zeroing the whole struct first is required, since a struct constructor must assign
			// every field before calling an instance method such as SetTarget.
			this = default(PredicateStep);
			SetTarget(target);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ModelTypes.TypeInfo GetTarget()
		{
			return target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetTarget(ModelTypes.TypeInfo value)
		{
			target = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Matches(OptionSet a, ModelMembers.ArrayNode b) => Comparer.jjRfRfnHsU<ModelMembers.ArrayNode>(a, b, GetTarget());

		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}
	}
}
