/*
 * Fragment is a singly linked chain of type-suffix entries, one per node, each keyed by Rank: -1
 * is an open entry, -2 a sealed entry, and any other value is passed to the array-rank formatter.
 * The factories set Rank, and SetNext links entries in place. Render walks the links recursively
 * and joins each entry's text into one suffix string.
 */
namespace Text.Chaining {
    public partial class Fragment {
        /// <summary>
        /// Shared rank-1 entry with no source location; since next stays mutable, calling SetNext
        /// on it changes the chain every holder of Start sees.
        /// </summary>
        public static readonly Fragment Start;
        public readonly int Rank;
        public readonly Context.SourceLocation Origin;
        private Fragment next;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsOpen() => Rank == -1;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsSealed() => Rank == -2;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public Fragment GetNext() => next;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetNext(Fragment value) => next = value;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Fragment Create(int rank, Context.SourceLocation origin) => new Fragment(rank, origin);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Fragment CreateOpen(Context.SourceLocation origin) => new Fragment(-1, origin);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Fragment CreateSealed(Context.SourceLocation origin) => new Fragment(-2, origin);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Render()
        {
            string result;
            // Sealed is tested before open; every other Rank, including 0 or other negatives,
            // reaches FormatRankSuffix.
            if (IsSealed())
            {
                result = Messages.StringTable.GetString(42512);
            }
            else if (IsOpen())
            {
                result = Messages.StringTable.GetString(62436);
            }
            else
            {
                result = ArrayTypeProxies.ArrayTypeProxy.FormatRankSuffix(Rank);
            }
            // Recursion depth equals chain length, so an open entry followed by a rank-2 entry
            // renders the open text and then the rank-2 suffix.
            if (GetNext() != null)
            {
                return result + GetNext().Render();
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Fragment()
        {
            Start = new Fragment(1, Context.SourceLocation.None);
        }
    }
}
