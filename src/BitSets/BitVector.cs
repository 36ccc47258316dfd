/*
 * Stores bit flags either inline in the low 31 bits of a uint or in an int array of 32-bit words,
 * with the top bit of the uint marking the array as shared. The static And, Or, equality and
 * subset helpers cast their object arguments to BitVector and take the array path whenever the
 * left operand has words, otherwise the inline path. Results are new instances unless both
 * operands compare equal, in which case the left operand itself is returned. Set clones a shared
 * array before changing a bit, so other holders of that array keep their values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
namespace BitSets
{
    
    #nullable disable
    public partial class BitVector
    {
        public static readonly BitVector Empty = new BitVector(0);
    
        /// <summary>
        /// Holds bits 0 to 30 when words is null; bit 31 is the shared marker tested by IsShared
        /// and is masked off by the operations below.
        /// </summary>
        private uint bits;
    
        /// <summary>
        /// When non-null, bit i lives in words[i &gt;&gt; 5] at position i &amp; 31, and the inline
        /// bits are not used for storage.
        /// </summary>
        private int[] words;
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitVector op_BitwiseAnd(object left, object right)
        {
            // Equal operands return the left instance itself, so the caller gets back an object it
            // already holds rather than a copy.
            if (AreEqual(left, right))
                return (BitVector) left;
            BitVector result;
            if (((BitVector) left).words != null)
            {
                result = new BitVector((BitVector) left);
                // Cloning the copied array keeps the loop below from changing left's words; right
                // must have at least as many words as left.
                result.CloneWords();
                int[] resultWords = result.words;
                int[] otherWords = ((BitVector) right).words;
                for (int index = 0; index < resultWords.Length; ++index)
                    resultWords[index] &= otherWords[index];
                return result;
            }
            result = new BitVector((BitVector) left);
            // Masking right with 0x7FFFFFFF clears the shared bit in the result; for example 1011
            // AND 0110 gives 0010.
            result.bits &= ((BitVector) right).bits & 2147483647U;
            return result;
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitVector op_BitwiseOr(object left, object right)
        {
            if (AreEqual(left, right))
                return (BitVector) left;
            BitVector result;
            if (((BitVector) left).words != null)
            {
                result = new BitVector((BitVector) left);
                result.CloneWords();
                int[] resultWords = result.words;
                int[] otherWords = ((BitVector) right).words;
                for (int index = 0; index < resultWords.Length; ++index)
                    resultWords[index] |= otherWords[index];
                return result;
            }
            result = new BitVector((BitVector) left);
            result.bits |= ((BitVector) right).bits;
            // Clears the shared marker that either operand may have carried; 1010 OR 0101 gives
            // 1111.
            result.bits &= 2147483647U;
            return result;
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitVector And(List<BitVector> das)
        {
            // Folds left to right, so a one-element list returns that element itself, and an empty
            // list is rejected.
            if (das.Count == 0)
                throw new ArgumentException("don't support 0 length collection");
            BitVector a = das[0];
            for (int index = 1; index < das.Count; ++index)
                a = BitVector.op_BitwiseAnd((object) a, (object) das[index]);
            return a;
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsShared()
        {
            return ((int) this.bits & int.MinValue) != 0;
        }
    
        private int Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.words == null ? 31 : this.words.Length * 32;
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int index)
        {
            // A shared array is cloned only when the bit would actually change, so setting an
            // already set bit never copies.
            if (this.IsShared() && !this[index])
                this.CloneWords();
            this.SetBit(index);
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int index, int length)
        {
            for (int offset = 0; offset < length; ++offset)
            {
                if (this.IsShared() && !this[index + offset])
                    this.CloneWords();
                this.SetBit(index + offset);
            }
        }
    
        public bool this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.GetBit(index);
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            int length = this.Length;
            StringBuilder stringBuilder = new StringBuilder(length);
            for (int index = 0; index < length; ++index)
                stringBuilder.Append(this[index] ? '1' : '0');
            return stringBuilder.ToString();
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloneWords()
        {
            this.words = (int[]) this.words.Clone();
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetBit(int index)
        {
            // In the array path, index 37 reads word 37 >> 5 = 1 at bit 37 & 31 = 5.
            return this.words != null ? (this.words[index >> 5] & 1 << (index & 31)) != 0 : ((long) this.bits & 1 << index) != 0L;
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetBit(int index)
        {
            if (this.words != null)
                this.words[index >> 5] |= 1 << (index & 31);
            else
                this.bits |= 1U << index;
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool AreEqual(object left, object right)
        {
            if (((BitVector) left).words != null)
            {
                // Only left's length is walked, so right must have at least as many words; the
                // inline comparison ignores the shared bit.
                for (int index = 0; index < ((BitVector) left).words.Length; ++index)
                {
                    if (((BitVector) left).words[index] != ((BitVector) right).words[index])
                        return false;
                }
                return true;
            }
            return (((BitVector) left).bits & 2147483647U) == (((BitVector) right).bits & 2147483647U);
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSubsetOf(object left, object right)
        {
            int[] leftWords = ((BitVector) left).words;
            if (leftWords != null)
            {
                int[] rightWords = ((BitVector) right).words;
                for (int index = 0; index < leftWords.Length; ++index)
                {
                    // Left is a subset when every one of its bits survives the AND with right;
                    // left 0101 against right 0111 passes, while left 1001 fails.
                    if ((leftWords[index] & rightWords[index]) != leftWords[index])
                        return false;
                }
                return true;
            }
            return (((BitVector) left).bits & ((BitVector) right).bits & 2147483647U) == (((BitVector) left).bits & 2147483647U);
        }
    }
}
