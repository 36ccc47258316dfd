/*
 * The two constructors of an archive entry: one for an entry being added, which registers it with
 * the archive and may later be marked streamed, and one that reads an entry's header and body back
 * from the archive's reader.
 */
using ModuleArchive;

namespace App.ResourceArchive.Entries
{
    public partial class IndexEntry
    {
        public IndexEntry(ModuleArchive2 archive, string name, string filePath, byte[] reserved, byte[] hash)
        {
            this.archive = archive;
            this.name = name;
            this.filePath = filePath;
            this.reserved = reserved;
            this.hash = hash;
            canStream = true;
            Id = archive.AddTypeRecord(this);
        }

        /// <summary>
        /// Reads the id and body offset at the reader's position, then the body, and puts the
        /// reader back after the header. The file path of a read entry is its name.
        /// </summary>
        internal IndexEntry(ModuleArchive2 archive, Deserialization.BinaryDataReader reader)
        {
            this.archive = archive;
            Id = reader.ReadInt32();
            position = reader.ReadInt32();
            long headerEnd = reader.BaseStream.Position;
            reader.BaseStream.Position = position;
            name = reader.ReadString();
            reserved = reader.ReadBytes(16);
            hash = reader.ReadBytes(16);
            streamed = reader.ReadByte() != 0;
            reader.BaseStream.Position = headerEnd;
            filePath = name;
        }
    }
}
