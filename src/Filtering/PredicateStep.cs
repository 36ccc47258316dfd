/*
 * Stores a type description and answers Matches by passing the option set, the array item and that
 * stored description to Comparer.jjRfRfnHsU; two static methods give fixed true and false answers.
 */
using System.Runtime.CompilerServices;
using Data.Options;
using kQ6lLEiph6qBvDDEKMl;
using P228XmisICvLpRiCwRd;

namespace Filtering
{
	internal struct PredicateStep : CollectionNode.IPredicate
	{
		private Descriptors2.TypeInfo target;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PredicateStep(Descriptors2.TypeInfo target)
		{
			// Zeroing the whole struct first is required, since a struct constructor must assign
			// every field before calling an instance method such as SetTarget.
			this = default(PredicateStep);
			SetTarget(target);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Descriptors2.TypeInfo GetTarget()
		{
			return target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetTarget(Descriptors2.TypeInfo value)
		{
			target = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Matches(OptionSet a, Storage2.ArrayNode b) => Comparer.jjRfRfnHsU<Storage2.ArrayNode>(a, b, GetTarget());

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
