/*
 * Holds three values fixed at construction, with private setters and value equality through
 * IEquatable, like Pair but with a third component.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TripleTuples
{
    internal class Triple<TFirst, TSecond, TThird> :
        IEquatable<Triple<TFirst, TSecond, TThird>>
    {
        private TFirst first;

        private TSecond second;

        private TThird third;

        /// <summary>
        /// Assigns the components through their private setters, the only place they are ever
        /// written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Triple(TFirst first, TSecond second,
            TThird third)
        {
            set_First(first);
            set_Second(second);
            set_Third(third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public TFirst get_First()
        {
            return first;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private void set_First(TFirst value)
        {
            first = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public TSecond get_Second()
        {
            return second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private void set_Second(TSecond value)
        {
            second = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public TThird get_Third()
        {
            return third;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private void set_Third(TThird value)
        {
            third = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // XOR of the three component hashes, so order does not matter and values can cancel.
            // For ints, Triple(1, 2, 3) gives 1 ^ 2 = 3, then 3 ^ 3 = 0.
            return EqualityComparer<TFirst>.Default.GetHashCode(get_First()) ^
                   EqualityComparer<TSecond>.Default.GetHashCode(get_Second()) ^
                   EqualityComparer<TThird>.Default.GetHashCode(get_Third());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Triple<TFirst, TSecond, TThird> other)
        {
            // Compares the components in order with their default comparers and stops at the first
            // mismatch.
            return EqualityComparer<TFirst>.Default.Equals(get_First(), other.get_First()) &&
                   EqualityComparer<TSecond>.Default.Equals(get_Second(), other.get_Second()) &&
                   EqualityComparer<TThird>.Default.Equals(get_Third(), other.get_Third());
        }
    }
}
