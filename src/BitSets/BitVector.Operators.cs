/*
 * The & and | operators of BitVector (flow-state merging in the binary expression nodes): they
 * are the op_BitwiseAnd / op_BitwiseOr methods of BitVector.cs.
 */
namespace BitSets
{
    public partial class BitVector
    {
        public static BitVector operator &(BitVector left, BitVector right) => op_BitwiseAnd((object)left, (object)right);

        public static BitVector operator |(BitVector left, BitVector right) => op_BitwiseOr((object)left, (object)right);
    }
}
