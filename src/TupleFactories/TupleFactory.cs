/*
 * Builds a Pair or Triple from its arguments, letting the compiler infer the type parameters from
 * the values passed.
 */
using System.Runtime.CompilerServices;
using Tuples;
using TripleTuples;

namespace TupleFactories
{
    internal static class TupleFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
        {
            return new Pair<T1, T2>(item1, item2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Triple<T1, T2, T3> Create<T1, T2, T3>(T1 item1, T2 item2, T3 item3)
        {
            return new Triple<T1, T2, T3>(item1, item2, item3);
        }
    }
}
