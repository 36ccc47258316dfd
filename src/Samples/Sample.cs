/*
 * One entry of a method section's item list in a module archive: a code offset and the source row
 * it belongs to, stored as two compact ints.
 */
using Deserialization;
using ModuleArchive;
using Serialization2;

namespace Samples
{
    public class Sample
    {
        private readonly int offset;
        private readonly int row;

        internal Sample(ModuleArchive2 owner, BinaryDataReader reader)
        {
            offset = reader.ReadCompactInt();
            row = reader.ReadCompactInt();
        }

        internal void WriteTo(ModuleArchive2 archive, BinaryDataWriter writer)
        {
            writer.WriteCompactInt(offset);
            writer.WriteCompactInt(row);
        }
    }
}
