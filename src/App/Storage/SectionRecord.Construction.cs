/*
 * The format flags of a section and its two constructors: one for a section being built, which
 * takes every part at once and checks the keys, and one that reads a section's header and its
 * trailer from the archive, leaving the parts to be loaded on demand.
 */
using System;

namespace App.Storage
{
    public partial class SectionRecord
    {
        [Flags]
        public enum SectionFlags
        {
            WideKeys = 1,
            HasLinks = 2
        }

        /// <summary>
        /// Magic holds the id of the resource index (Checksum) the section belongs to, SortKey the
        /// token and Signature the size.
        /// </summary>
        public SectionRecord(ModuleArchive.ModuleArchive2 owner, App.ResourceArchive.ResourceIndex resourceIndex, int token, Ranges.IntRange[] ranges, Samples.Sample[] samples, SortKeys.SortKey[] sortKeys, Records.RecordBlock[] blocks, string name, SectionFlags flags, int size)
        {
            ValidateKeys(sortKeys);
            this.owner = owner;
            Checksum = resourceIndex;
            Magic = resourceIndex.Version;
            SortKey = token;
            Signature = size;
            items = samples;
            sections = blocks;
            this.blocks = ranges;
            index = new Indexing.KeyIndex(sortKeys);
            this.name = name;
            this.flags = flags;
        }

        /// <summary>
        /// Reads the header at the reader's position (as WriteHeader wrote it), then the trailer
        /// it points to, and puts the reader back after the header.
        /// </summary>
        internal SectionRecord(ModuleArchive.ModuleArchive2 owner, Deserialization.BinaryDataReader reader, int depth)
        {
            this.owner = owner;
            this.depth = depth;
            SortKey = reader.ReadInt32();
            bodyOffset = reader.ReadInt32();
            indexOffset = reader.ReadInt32();
            long position = reader.BaseStream.Position;
            reader.BaseStream.Position = bodyOffset;
            Magic = reader.ReadCompactInt();
            itemsOffset = reader.ReadCompactInt();
            Signature = reader.ReadCompactInt();
            sectionsOffset = reader.ReadCompactInt();
            blocksOffset = reader.ReadCompactInt();
            nameOffset = reader.ReadCompactInt();
            flags = (SectionFlags)reader.ReadCompactInt();
            reader.BaseStream.Position = position;
            Checksum = owner.GetFieldRecord(Magic);
        }
    }
}
