/*
 * Compares two arrays passed as object element by element, using the default comparer for T; both
 * null counts as equal, one null as unequal.
 */
using System;
using System.Collections.Generic;

namespace ArrayEqualityHelpers
{
    internal static class ArrayEqualityHelper
    {
        public static bool ArrayEquals<T>(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            if (((Array)a).Length != ((Array)b).Length)
            {
                return false;
            }
            EqualityComparer<T> @default = EqualityComparer<T>.Default;
            // The bound comes from a alone, so b must be a T[] of the same length.
            for (int i = 0; i < ((Array)a).Length; i++)
            {
                if (!@default.Equals(((T[])a)[i], ((T[])b)[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
