/*
 * A start and end pair from a method section's range list in a module archive, stored as two
 * compact ints.
 */
using Deserialization;
using Serialization2;

namespace Ranges
{
    public class IntRange
    {
        private readonly int start;
        private readonly int end;

        internal IntRange(BinaryDataReader reader)
        {
            start = reader.ReadCompactInt();
            end = reader.ReadCompactInt();
        }

        internal void WriteRange(BinaryDataWriter writer)
        {
            writer.WriteCompactInt(start);
            writer.WriteCompactInt(end);
        }
    }
}
