/*
 * A value catalog of a module archive, kept under its id (Version): keyed values with their
 * priorities and values stored by index. WriteAll writes the id, the keyed values and the indexed
 * values; the reading constructor reads them back in that order.
 */
using System.Collections.Generic;
using Deserialization;
using Labels;
using Serialization2;

namespace Catalog
{
    public class SymbolCatalog
    {
        public readonly int Version;

        /// <summary>
        /// Entries keep insertion order, and a repeated key adds a second entry rather than
        /// replacing the first.
        /// </summary>
        private readonly List<LabelEntry> entries = new List<LabelEntry>();

        /// <summary>
        /// Sorted by index, so WriteAll writes the records in ascending index order whatever order
        /// AddRecord was called in; adding at an existing index replaces its value.
        /// </summary>
        private readonly SortedDictionary<int, string> records = new SortedDictionary<int, string>();

        public SymbolCatalog(int id)
        {
            Version = id;
        }

        /// <summary>
        /// Mirrors WriteAll step for step: id, entry count, then key, value and priority for each
        /// entry, then record count and index/value pairs; changing either side alone breaks
        /// reading.
        /// </summary>
        internal SymbolCatalog(BinaryDataReader reader)
        {
            Version = reader.ReadCompactInt();
            int entryCount = reader.ReadCompactInt();
            for (int i = 0; i < entryCount; i++)
            {
                string key = reader.ReadString();
                string value = reader.ReadString();
                entries.Add(new LabelEntry(key, value, (LabelEntry.PriorityLevel)reader.ReadCompactInt()));
            }
            int recordCount = reader.ReadCompactInt();
            for (int i = 0; i < recordCount; i++)
            {
                int index = reader.ReadCompactInt();
                // A repeated index in the stream keeps the last value read.
                records[index] = reader.ReadString();
            }
        }

        public void AddEntry(string key, string value, LabelEntry.PriorityLevel priority)
        {
            entries.Add(new LabelEntry(key, value, priority));
        }

        public void AddRecord(int index, string value)
        {
            records[index] = value;
        }

        internal void WriteAll(BinaryDataWriter writer)
        {
            writer.WriteCompactInt(Version);
            writer.WriteCompactInt(entries.Count);
            foreach (LabelEntry entry in entries)
            {
                writer.Write(entry.Key);
                writer.Write(entry.Value);
                // The priority goes out as its integer value, which the reading constructor casts
                // back to the enum.
                writer.WriteCompactInt((int)entry.Priority);
            }
            writer.WriteCompactInt(records.Count);
            foreach (KeyValuePair<int, string> record in records)
            {
                writer.WriteCompactInt(record.Key);
                writer.Write(record.Value);
            }
        }
    }
}
