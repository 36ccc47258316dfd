/*
 * Creates bit vectors: an empty vector of a given length, inline when it fits in 31 bits and in
 * 32-bit words otherwise, and a copy that shares the other vector's words until either side writes.
 */
namespace BitSets
{
    public partial class BitVector
    {
        public BitVector(int length)
        {
            if (length > 31)
                words = new int[(length + 31) >> 5];
        }

        public BitVector(BitVector other)
        {
            bits = other.bits;
            words = other.words;
            if (words != null)
            {
                // Both now hold the same array, so both clone it before their next change.
                bits |= 0x80000000U;
                other.bits |= 0x80000000U;
            }
        }
    }
}
