/*
 * Checks the SetFlag and IsFlagSet extensions on a byte-backed flags enum.
 */
using System;
using CommonExtension;
using Xunit;

namespace EldaDor.Tests
{
    public class CommonExtensionTests
    {
        [Flags]
        private enum Bits : byte { None = 0, A = 1, B = 2, C = 4 }

        [Fact]
        public void SetFlagSetsAndClearsOneBitAndIsFlagSetNeedsAllBits()
        {
            var flags = Bits.A.SetFlag(Bits.C, true);
            Assert.Equal(Bits.A | Bits.C, flags);
            Assert.True(flags.IsFlagSet(Bits.C));
            // A|C is 5 and B|C is 6; 5 & 6 is 4, not 6, so asking for both bits fails.
            Assert.False(flags.IsFlagSet(Bits.B | Bits.C));
            Assert.Equal(Bits.A, flags.SetFlag(Bits.C, false));
        }
    }
}
