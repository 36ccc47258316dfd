/*
 * Compares instances of a reference type by identity alone, through one shared instance, ignoring
 * any Equals or GetHashCode overrides.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ReferenceComparers
{
    internal sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
    {
        private ReferenceComparer()
        {
        }

        public bool Equals(T x, T y)
        {
            // With only a class constraint, == here is reference equality.
            return x == y;
        }

        public int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }

        public static readonly IEqualityComparer<T> Instance = new ReferenceComparer<T>();
    }
}
