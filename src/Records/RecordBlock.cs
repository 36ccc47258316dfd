/*
 * One block record of a method section in a module archive: its position in the section's list
 * and the start and end offsets it covers, stored as compact ints.
 */
using Deserialization;
using Serialization2;

namespace Records
{
    public class RecordBlock
    {
        public readonly int Index;
        private readonly int start;
        private readonly int end;

        internal RecordBlock(int index, BinaryDataReader reader)
        {
            Index = index;
            start = reader.ReadCompactInt();
            end = reader.ReadCompactInt();
        }

        internal void WriteRecord(BinaryDataWriter writer)
        {
            writer.WriteCompactInt(start);
            writer.WriteCompactInt(end);
        }
    }
}
