/*
 * Supplies an IEqualityComparer for TypeInfo arrays that counts two arrays equal when they hold
 * the same objects in the same order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ModelTypes;

namespace StructuralComparers
{
	internal static partial class ArrayEquality
	{
		public class SequenceComparer : IEqualityComparer<TypeInfo[]>
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			bool IEqualityComparer<TypeInfo[]>.Equals(TypeInfo[] a, TypeInfo[] b)
			{
				if (a == b)
				{
					return true;
				}
				if (a.Length != b.Length)
				{
					return false;
				}
				for (int i = 0; i < a.Length; i++)
				{
					if (!ReferenceEquals(a[i], b[i]))
					{
						return false;
					}
				}
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			int IEqualityComparer<TypeInfo[]>.GetHashCode(TypeInfo[] a)
			{
				int num = 0;
				for (int i = 0; i < a.Length; i++)
				{
					// (num << 5) - num equals num * 31, so element hashes [2, 3] give (0 * 31 + 2)
					// * 31 + 3 = 65.
					num = (num << 5) - num + a[i].GetHashCode();
				}
				return num;
			}
		}
	}
}
