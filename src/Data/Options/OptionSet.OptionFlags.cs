/*
 * The rest of OptionSet: its option bits, the constructors that wrap a context with a starting set
 * of bits, and the FlagScope that sets bits for the length of a using block.
 */
using System;

namespace Data.Options
{
    public partial class OptionSet
    {
        public OptionSet(MemberContexts.VisitContext inner) : this(inner, 0)
        {
        }

        public OptionSet(MemberContexts.VisitContext inner, OptionSet.OptionFlags flags)
        {
            this.Inner = inner;
            this.Flags = flags;
        }

        /// <summary>
        /// The options of both sets: this set's context with the bits either set carries.
        /// </summary>
        public OptionSet Combine(OptionSet other)
        {
            return new OptionSet(this.Inner, this.Flags | other.Flags);
        }

        [Flags]
        public enum OptionFlags
        {
            Checked = 1 << 0,
            // Set by the checked-conversion emitter and read by the operators as Checked.
            CheckedScope = Checked,
            Deferred = 1 << 1,
            Retained = 1 << 2,
            Finalized = 1 << 3,
            Speculative = 1 << 4,
            MatchArguments = 1 << 5,
            // Any of these bits means overloads are only being tried, so nothing is recorded.
            ProbeMask = Speculative | MatchArguments,
            LiftedCall = 1 << 6,
            LiftNullOperands = 1 << 7,
            ProtectedRegion = 1 << 8,
            Verify = 1 << 9,
            ValueContext = 1 << 10,
            QueryScope = 1 << 11,
            OverridesBody = 1 << 12,
            NoImplicitConversion = 1 << 13,
            NestedResolve = 1 << 14,
            NeedsCursor = 1 << 15,
            NameOfScope = 1 << 16,
            InstanceAccess = 1 << 17,
            // Set by the query rewriter around an initializer and read by the resolver as
            // InitializerContext.
            InitializerScope = 1 << 18,
            InitializerContext = InitializerScope,
            Init = 1 << 19,
            InferType = 1 << 20,
            InConstructor = 1 << 21,
            ConstructorScope = 1 << 22,
            FromProxy = 1 << 23,
            DisallowMethodGroups = 1 << 24,
            ConditionalAccessReceiver = 1 << 25,
            CapturesThis = 1 << 26,
            CapturesLocals = 1 << 27,
            AXxgAnwDFim = 1 << 28,
            // Set by the checked statement (App.Scoping.ScopedDelegate) and read by the operators as Checked.
            AW4cADSMKqw = Checked
        }

        public partial struct FlagScope
        {
            // Sets every bit of b until disposed.
            internal FlagScope(OptionSet a, OptionSet.OptionFlags b) : this(a, b, b)
            {
            }
        }
    }
}
