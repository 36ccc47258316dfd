/*
 * Names callers use for OptionSet's flag scopes and tests: With, PushFlags, EnterScope and
 * ogDxdARoUb are SetFlags (a FlagScope that sets or clears the bits until disposed); CanCapture is false
 * while overloads are only being tried (ProbeMask), since nothing may be recorded then; HasFlag
 * is HasAll.
 */
namespace Data.Options
{
    public partial class OptionSet
    {
        public OptionSet.FlagScope With(OptionSet.OptionFlags a, bool b) => SetFlags(a, b);

        public OptionSet.FlagScope PushFlags(OptionSet.OptionFlags a, bool b) => SetFlags(a, b);

        public OptionSet.FlagScope EnterScope(OptionSet.OptionFlags a, bool b) => SetFlags(a, b);

        public OptionSet.FlagScope ogDxdARoUb(OptionSet.OptionFlags a, bool b) => SetFlags(a, b);

        public bool HasFlag(OptionSet.OptionFlags a) => HasAll(a);

        public bool CanCapture() => !HasAny(OptionSet.OptionFlags.ProbeMask);
    }
}
