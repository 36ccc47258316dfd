/*
 * Constructor of one type-suffix entry: its rank code and where it was written.
 */
namespace Text.Chaining {
    public partial class Fragment {
        public Fragment(int rank, Context.SourceLocation origin) {
            Rank = rank;
            Origin = origin;
        }
    }
}
