/*
 * Holds two values that are fixed at construction, since the setters are private, and supports
 * value equality through IEquatable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Tuples
{
    public class Pair<TFirst, TSecond> : IEquatable<Pair<TFirst, TSecond>>
    {
        private TFirst first;

        private TSecond second;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pair(TFirst first, TSecond second)
        {
            set_First(first);
            set_Second(second);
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
        public override int GetHashCode()
        {
            // Combines the component hashes with XOR, so swapped values collide and equal values
            // cancel. For ints, Pair(1, 2) and Pair(2, 1) both hash to 3, and Pair(5, 5) hashes to
            // 0.
            return EqualityComparer<TFirst>.Default.GetHashCode(get_First()) ^
                   EqualityComparer<TSecond>.Default.GetHashCode(get_Second());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Pair<TFirst, TSecond> other)
        {
            // Each component is compared with its default equality comparer, so null components
            // are handled, and both components must match for true.
            return EqualityComparer<TFirst>.Default.Equals(get_First(), other.get_First()) &&
                   EqualityComparer<TSecond>.Default.Equals(get_Second(), other.get_Second());
        }
    }
}
