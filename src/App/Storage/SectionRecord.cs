/*
 * Describes one section of a module archive that is read lazily from the owner's shared reader and
 * written back as a body followed by a short header. Each Load method seeks to a stored offset,
 * reads one part under a lock on the owner, restores the reader position and caches the result.
 * WriteBody writes the items, records, ranges, name and key index in order, noting each start
 * position, then a trailer of compact ints that points back to them. WriteHeader can only run
 * after WriteBody, because it emits the trailer's offset.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Storage
{
    public partial class SectionRecord : IComparable
    {
        public readonly int Magic;
        public readonly int SortKey;
        public readonly int Signature;

        /// <summary>
        /// Stream position of the trailer that WriteBody writes last. Zero means no body has been
        /// written yet.
        /// </summary>
        private int bodyOffset;
        private int itemsOffset;
        private int indexOffset;
        private int sectionsOffset;
        private int blocksOffset;
        private int nameOffset;
        /// <summary>
        /// A set of bits. It picks the key-index encoding for both reading and writing, so the
        /// flags read here must match those used when the index was written.
        /// </summary>
        private SectionFlags flags;
        private int depth;

        public readonly App.ResourceArchive.ResourceIndex Checksum;

        private Samples.Sample[] items;
        private Records.RecordBlock[] sections;
        private Ranges.IntRange[] blocks;
        private Indexing.KeyIndex index;
        private string name;

        public readonly ModuleArchive.ModuleArchive2 owner;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SectionFlags GetFlags()
        {
            return flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDepth()
        {
            return depth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDepth(int a)
        {
            depth = a;
        }

        /// <summary>
        /// Rejects a null-element-free array only as far as this: any key equal to SortKey.Empty,
        /// or a Serial lower than an earlier one, throws LoadException. For example, serials 1, 1,
        /// 2 pass and serials 2, 1 throw. A null array is accepted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ValidateKeys(object keys)
        {
            int lastSerial = -1;
            int lastOrder = -1;

            if (keys == null)
                return;

            for (int i = 0; i < ((Array)keys).Length; i++)
            {
                SortKeys.SortKey key = (SortKeys.SortKey)((object[])keys)[i];

                if (key.Equals(SortKeys.SortKey.Empty))
                    throw new Errors.LoadException();

                if (key.Serial < lastSerial)
                    throw new Errors.LoadException();

                // A new, higher Serial resets the tracked Order to that key's Order.
                if (key.Serial > lastSerial)
                {
                    lastOrder = key.Order;
                    lastSerial = key.Serial;
                }
                else if (key.Order > lastOrder)
                {
                    lastOrder = key.Order;
                }
            }
        }

        /// <summary>
        /// Writes the sort key, the trailer position and the index position. Both checks make
        /// WriteBody a required earlier step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteHeader(Serialization2.BinaryDataWriter a)
        {
            if (depth <= 0)
                throw new InvalidOperationException();

            if (bodyOffset == 0)
                throw new InvalidOperationException();

            a.Write(SortKey);
            a.Write(bodyOffset);
            a.Write(indexOffset);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteBody(ModuleArchive.ModuleArchive2 a, Serialization2.BinaryDataWriter b)
        {
            if (depth <= 0)
                throw new InvalidOperationException();

            // Each part's start position is taken just before that part is written, so the trailer
            // can point back to it.
            itemsOffset = (int)b.BaseStream.Position;
            // A null array is written as a count of zero, which leaves a valid empty list in the
            // stream.
            int itemCount = items != null ? items.Length : 0;
            b.WriteCompactInt(itemCount);
            for (int i = 0; i < itemCount; i++)
                items[i].WriteTo(a, b);
            // Adds to a running total kept on the archive, so calling WriteBody twice counts the
            // items twice.
            a.ItemCount += itemCount;

            sectionsOffset = (int)b.BaseStream.Position;
            int sectionCount = sections != null ? sections.Length : 0;
            b.WriteCompactInt(sectionCount);
            for (int i = 0; i < sectionCount; i++)
                sections[i].WriteRecord(b);

            blocksOffset = (int)b.BaseStream.Position;
            int blockCount = blocks != null ? blocks.Length : 0;
            b.WriteCompactInt(blockCount);
            for (int i = 0; i < blockCount; i++)
                blocks[i].WriteRange(b);

            // Without a name, nameOffset keeps its earlier value, which is zero for a section that
            // never had one.
            if (name != null)
            {
                nameOffset = (int)b.BaseStream.Position;
                b.Write(name);
            }

            SortKeys.SortKey[] keys = index.GetKeys();
            for (int i = 0; i < keys.Length; i++)
            {
                SortKeys.SortKey key = keys[i];
                // Any key that links somewhere, meaning Target or Slot differs from -1, sets
                // HasLinks. The flag is only ever added here and never cleared, and it is set
                // before the index is written, so the index and the trailer agree on the format.
                if (key.Target != -1 || key.Slot != -1)
                    flags |= SectionFlags.HasLinks;
            }

            indexOffset = (int)b.BaseStream.Position;
            index.Write(a, b, (flags & SectionFlags.WideKeys) != 0, (flags & SectionFlags.HasLinks) != 0);

            // The trailer comes last because it must hold the offsets of every part written above
            // it.
            bodyOffset = (int)b.BaseStream.Position;
            b.WriteCompactInt(Magic);
            b.WriteCompactInt(itemsOffset);
            b.WriteCompactInt(Signature);
            b.WriteCompactInt(sectionsOffset);
            b.WriteCompactInt(blocksOffset);
            b.WriteCompactInt(nameOffset);
            b.WriteCompactInt((int)flags);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save()
        {
            // Forces every lazily read part into memory, index first. After this, WriteBody can
            // work without the reader.
            LoadIndex();
            LoadItems();
            LoadSections();
            LoadBlocks();
            LoadName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Indexing.KeyIndex LoadIndex()
        {
            // All sections share the owner's reader, so the lock serialises the seek, read and
            // restore steps across threads.
            lock (owner)
            {
                if (index != null)
                    return index;

                // An offset of zero means the part is absent. In that case null is returned and
                // not cached, so later calls check again.
                if (indexOffset == 0)
                    return null;

                Deserialization.BinaryDataReader reader = owner.Reader;
                // The caller's reader position is saved and restored, so a lazy load leaves any
                // read that is in progress where it was.
                long position = reader.BaseStream.Position;
                reader.BaseStream.Position = (long)indexOffset;
                // The wide-key and link flags must be the same ones used by KeyIndex.Write, or the
                // entries will be read in the wrong layout.
                index = Indexing.KeyIndex.Read(owner, reader, (flags & SectionFlags.WideKeys) != 0, (flags & SectionFlags.HasLinks) != 0);
                reader.BaseStream.Position = position;
                return index;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Samples.Sample[] LoadItems()
        {
            lock (owner)
            {
                if (items != null)
                    return items;

                if (itemsOffset == 0)
                    return null;

                Deserialization.BinaryDataReader reader = owner.Reader;
                long position = reader.BaseStream.Position;
                reader.BaseStream.Position = (long)itemsOffset;
                int count = reader.ReadCompactInt();
                items = new Samples.Sample[count];
                for (int i = 0; i < count; i++)
                    items[i] = new Samples.Sample(owner, reader);
                reader.BaseStream.Position = position;
                return items;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Records.RecordBlock[] LoadSections()
        {
            lock (owner)
            {
                if (sections != null)
                    return sections;

                if (sectionsOffset == 0)
                    return null;

                Deserialization.BinaryDataReader reader = owner.Reader;
                long position = reader.BaseStream.Position;
                reader.BaseStream.Position = (long)sectionsOffset;
                int count = reader.ReadCompactInt();
                sections = new Records.RecordBlock[count];
                for (int i = 0; i < count; i++)
                    sections[i] = new Records.RecordBlock(i, reader);
                reader.BaseStream.Position = position;
                return sections;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ranges.IntRange[] LoadBlocks()
        {
            lock (owner)
            {
                if (blocks != null)
                    return blocks;

                if (blocksOffset == 0)
                    return null;

                Deserialization.BinaryDataReader reader = owner.Reader;
                long position = reader.BaseStream.Position;
                reader.BaseStream.Position = (long)blocksOffset;
                int count = reader.ReadCompactInt();
                blocks = new Ranges.IntRange[count];
                for (int i = 0; i < count; i++)
                    blocks[i] = new Ranges.IntRange(reader);
                reader.BaseStream.Position = position;
                return blocks;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string LoadName()
        {
            lock (owner)
            {
                if (name != null)
                    return name;

                if (nameOffset == 0)
                    return null;

                // The read goes straight to nameOffset through ReadStringAt. No position is saved
                // or restored in this method.
                name = owner.Reader.ReadStringAt(nameOffset);
                return name;
            }
        }

        /// <summary>
        /// Orders sections by SortKey, lowest first. For example, if this key is 5 and the other is
        /// 3, the result is 1. An argument that is not a SectionRecord fails the cast, and null
        /// fails on the field access.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(object obj)
        {
            SectionRecord other = (SectionRecord)obj;

            if (other.SortKey < SortKey)
                return 1;

            if (other.SortKey > SortKey)
                return -1;

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Formats depth, SortKey, Magic and Checksum with a template taken from the string
            // table.
            return string.Format(Messages.StringTable.Get(3804), depth, SortKey, Magic, Checksum);
        }
    }
}
