/*
 * Holds one index of an archive: a current entry, a list of further entries and a list of message
 * records. A newly built index collects entries and records through AddEntry and AddRecord.
 * WriteTo then writes them to the archive stream and remembers where they start, so WriteHeader
 * can later write the version and that offset. A stored index instead reads its contents lazily
 * through Load, which seeks the archive's shared reader to the saved offset while holding a lock
 * on the archive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.ResourceArchive.Entries;
using Deserialization;
using ModuleArchive;
using PacketData;
using Serialization2;
using ResourceIndexRecords;

namespace App.ResourceArchive
{
    public class ResourceIndex : TraceContext
    {
        public readonly int Version;

        /// <summary>
        /// Stream offset where this index's body begins. WriteTo sets it, Load seeks to it, and
        /// WriteHeader writes whatever offset the last WriteTo recorded.
        /// </summary>
        private int position;

        private ModuleArchive2 archive;

        private IndexEntry currentEntry;

        private List<IndexEntry> entries;

        private List<MessageRecord> records;

        /// <summary>
        /// Selects the mode: true for an index being built, where AddEntry and AddRecord are
        /// allowed and Load throws; false for one read back from the archive.
        /// </summary>
        private bool isNew;

        /// <summary>
        /// Eight bytes: the two 4-byte integers that WriteHeader writes, Version and position.
        /// </summary>
        public static Int32 Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return 8;
            }
        }

        internal ResourceIndex(ModuleArchive2 archive, BinaryDataReader reader)
        {
            this.archive = archive;
            Version = reader.ReadInt32();
            position = reader.ReadInt32();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        ResourceIndex TraceContext.GetResourceIndex()
        {
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntry(IndexEntry entry)
        {
            // Entries may only be added while building; a stored index throws instead.
            if (!isNew)
            {
                throw new InvalidOperationException();
            }
            // The list is created on the first add, so an index with no entries keeps it null and
            // WriteTo writes a count of 0.
            if (entries == null)
            {
                entries = new List<IndexEntry>();
            }
            entries.Add(entry);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public IndexEntry GetCurrentEntry()
        {
            // A new index has no stored body to read, so it returns the entry as held; otherwise
            // Load fills currentEntry first.
            if (isNew)
            {
                return currentEntry;
            }
            Load();
            return currentEntry;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Int32 AddRecord(String name, String[] values, Int32 kind)
        {
            if (!isNew)
            {
                throw new InvalidOperationException();
            }
            // The id is drawn from the archive and returned so the caller can refer to the record
            // later.
            int id = archive.NextValueId();
            MessageRecord record = new MessageRecord(name, id, values, kind);
            records.Add(record);
            return id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteTo(BinaryDataWriter writer)
        {
            // Recorded before writing so Load can later seek straight to this body and WriteHeader
            // can publish the offset.
            position = (Int32)writer.BaseStream.Position;
            // Body layout: current entry id, entry count, each entry id, record count, then each
            // record. Load reads back the same fields in this order.
            writer.WriteCompactInt(currentEntry.Id);
            writer.WriteCompactInt(entries != null ? entries.Count : 0);
            if (entries != null)
            {
                foreach (IndexEntry entry in entries)
                {
                    writer.WriteCompactInt(entry.Id);
                }
            }
            writer.WriteCompactInt(records.Count);
            foreach (MessageRecord record in records)
            {
                record.WriteTo(archive, writer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteHeader(System.IO.BinaryWriter writer)
        {
            writer.Write(Version);
            writer.Write(position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reload()
        {
            Load();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Load()
        {
            // Only a stored index can be read; a new one has nothing at position to load.
            if (isNew)
            {
                throw new InvalidOperationException();
            }
            // The archive's reader is shared, so the lock keeps two loads from moving its position
            // at the same time.
            lock (archive)
            {
                // A non-null records list marks the index as already loaded, so Reload does
                // nothing after the first completed load.
                if (records != null)
                {
                    return;
                }
                BinaryDataReader reader = archive.Reader;
                // The caller's stream position is saved here and restored at the end, so other
                // users of the shared reader are left where they were.
                int savedPosition = (int)reader.BaseStream.Position;
                reader.BaseStream.Position = position;
                currentEntry = archive.GetTypeRecord(reader.ReadCompactInt());
                int entryCount = reader.ReadCompactInt();
                // With a count of 0 the entries list stays null, which GetEntryArray turns into an
                // empty array.
                if (entryCount > 0)
                {
                    entries = new List<IndexEntry>();
                    for (int i = 0; i < entryCount; i++)
                    {
                        entries.Add(archive.GetTypeRecord(reader.ReadCompactInt()));
                    }
                }
                int recordCount = reader.ReadCompactInt();
                records = new List<MessageRecord>();
                for (int i = 0; i < recordCount; i++)
                {
                    records.Add(new MessageRecord(archive, reader));
                }
                reader.BaseStream.Position = savedPosition;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public MessageRecord[] GetRecordArray()
        {
            Load();
            // A copy is returned, so callers cannot change the index's own list.
            MessageRecord[] array = new MessageRecord[records.Count];
            records.CopyTo(array, 0);
            return array;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public IndexEntry[] GetEntryArray()
        {
            if (!isNew)
            {
                Load();
            }
            // Covers a stored index whose entry count was 0, and a new index that never received
            // an entry.
            if (entries == null)
            {
                return new IndexEntry[0];
            }
            IndexEntry[] array = new IndexEntry[entries.Count];
            entries.CopyTo(array, 0);
            return array;
        }
    }
}
