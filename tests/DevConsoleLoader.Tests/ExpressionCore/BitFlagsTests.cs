// Flags.BitFlags: a scope changes only its own bits and puts back just those when disposed.
using Flags;
using Xunit;
using F = Flags.BitFlags.EmitFlag;

namespace DevConsoleLoader.Tests.ExpressionCore
{
    public class BitFlagsTests
    {
        [Fact]
        public void ScopesChangeAndRestoreOnlyTheirBits()
        {
            BitFlags flags = new BitFlags();
            // Asking for the empty mask is expected to hold on a fresh set, before any scope has
            // set a bit.
            Assert.True(flags.HasFlag(0));
            using (flags.ApplyFlag(F.First | F.Third, true))
            {
                Assert.True(flags.HasFlag(F.First | F.Third));
                // HasFlag needs every bit of the mask: First is set but Second is not, so First |
                // Second reads false.
                Assert.False(flags.HasFlag(F.First | F.Second));
                using (flags.ApplyFlag(F.Third, false))
                {
                    Assert.True(flags.HasFlag(F.First));
                    Assert.False(flags.HasFlag(F.Third));
                    using (flags.ApplyFlag(F.Second, true))
                        Assert.True(flags.HasFlag(F.First | F.Second));
                    // Disposing the innermost scope clears only Second again, and First stays set
                    // from the outer scope.
                    Assert.False(flags.HasFlag(F.Second));
                }
                // Leaving the scope that cleared Third puts Third back as the outer scope had set
                // it.
                Assert.True(flags.HasFlag(F.Third));
            }
            Assert.False(flags.HasFlag(F.First));
            Assert.False(flags.HasFlag(F.Third));
        }

        [Fact]
        public void DisposeOutOfOrderKeepsBitsChangedOutsideTheScope()
        {
            BitFlags flags = new BitFlags();
            BitFlags.FlagScope outer = flags.ApplyFlag(F.Fourth, true);
            BitFlags.FlagScope inner = flags.ApplyFlag(F.Fifth, true);
            // Disposing outer first puts back only Fourth; Fifth, which the inner scope changed,
            // stays set until inner itself is disposed.
            outer.Dispose();
            Assert.False(flags.HasFlag(F.Fourth));
            Assert.True(flags.HasFlag(F.Fifth));
            inner.Dispose();
            Assert.False(flags.HasFlag(F.Fourth));
            Assert.False(flags.HasFlag(F.Fifth));
        }
    }
}
