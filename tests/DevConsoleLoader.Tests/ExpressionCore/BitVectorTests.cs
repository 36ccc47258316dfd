// Set operations of BitSets.BitVector on its inline (up to 31 bits) and word-array forms.
using System;
using System.Collections.Generic;
using BitSets;
using Xunit;

namespace DevConsoleLoader.Tests.ExpressionCore
{
    public class BitVectorTests
    {
        /// <summary>
        /// Builds a vector of the given length with each listed index set.
        /// </summary>
        private static BitVector Of(int length, params int[] set)
        {
            BitVector v = new BitVector(length);
            foreach (int i in set)
                v.Set(i);
            return v;
        }

        [Fact]
        public void InlineAndOrSubset()
        {
            BitVector a = Of(8, 0, 1, 3), b = Of(8, 1, 2);
            // With a = {0, 1, 3} and b = {1, 2}, AND keeps only bit 1 and OR gives bits 0 to 3;
            // ToString prints bit 0 first, so the first seven characters read "0100000" and
            // "1111000".
            Assert.Equal("0100000", BitVector.op_BitwiseAnd(a, b).ToString().Substring(0, 7));
            Assert.Equal("1111000", BitVector.op_BitwiseOr(a, b).ToString().Substring(0, 7));
            Assert.True(BitVector.IsSubsetOf(Of(8, 1), a));
            // b holds bit 2, which a lacks, so b is not a subset of a.
            Assert.False(BitVector.IsSubsetOf(b, a));
            // Equal operands give back the left instance itself.
            BitVector c = Of(8, 0, 1, 3);
            Assert.Same(a, BitVector.op_BitwiseAnd(a, c));
            Assert.Same(a, BitVector.op_BitwiseOr(a, c));
            // Even an 8-bit inline vector prints 31 characters.
            Assert.Equal(31, a.ToString().Length);
        }

        [Fact]
        public void WordsAndOrSubsetKeepOperands()
        {
            BitVector a = Of(70, 0, 37, 69), b = Of(70, 37, 40);
            BitVector and = BitVector.op_BitwiseAnd(a, b), or = BitVector.op_BitwiseOr(a, b);
            // 70 bits print as 96 characters, a multiple of 32 that covers all 70.
            Assert.Equal(96, and.ToString().Length);
            Assert.True(and[37] && !and[0] && !and[40] && !and[69]);
            Assert.True(or[0] && or[37] && or[40] && or[69] && !or[1]);
            // The operands keep their own bits although the results began as copies of a.
            Assert.True(a[0] && !a[40] && b[40] && !b[0]);
            Assert.True(BitVector.IsSubsetOf(and, a));
            Assert.False(BitVector.IsSubsetOf(or, a));
        }

        [Fact]
        public void CopySharesWordsUntilEitherSideWrites()
        {
            BitVector original = Of(64, 3);
            // The copy is expected to share storage at first, and each side's later writes must
            // not reach the other.
            BitVector copy = new BitVector(original);
            copy.Set(50);
            // Set(10, 3) sets three bits starting at 10: bits 10, 11 and 12, not 13.
            original.Set(10, 3);
            Assert.True(copy[3] && copy[50] && !copy[10] && !copy[12]);
            Assert.True(original[10] && original[11] && original[12] && !original[13] && !original[50]);
        }

        [Fact]
        public void AndOfListFoldsFromTheLeft()
        {
            BitVector a = Of(8, 1, 2, 3);
            // A list of one vector gives back that vector itself.
            Assert.Same(a, BitVector.And(new List<BitVector> { a }));
            BitVector all = BitVector.And(new List<BitVector> { a, Of(8, 2, 3), Of(8, 3, 4) });
            // {1, 2, 3} AND {2, 3} AND {3, 4} leaves only bit 3.
            Assert.Equal("0001000", all.ToString().Substring(0, 7));
            // There is nothing to fold in an empty list, so it throws ArgumentException.
            Assert.Throws<ArgumentException>(() => BitVector.And(new List<BitVector>()));
        }
    }
}
