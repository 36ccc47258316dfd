/*
 * The key index of a method section in a module archive: its sort keys in order. Written as a
 * count and then each key's serial and order, as 32-bit ints when the section uses wide keys and
 * as compact ints otherwise, followed by target and slot when the section has links.
 */
using Deserialization;
using ModuleArchive;
using Serialization2;
using SortKeys;

namespace Indexing
{
    public class KeyIndex
    {
        private readonly SortKey[] keys;

        public KeyIndex(SortKey[] keys)
        {
            this.keys = keys ?? new SortKey[0];
        }

        public SortKey[] GetKeys()
        {
            return keys;
        }

        internal void Write(ModuleArchive2 archive, BinaryDataWriter writer, bool wideKeys, bool hasLinks)
        {
            writer.WriteCompactInt(keys.Length);
            foreach (SortKey key in keys)
            {
                if (wideKeys)
                {
                    writer.Write(key.Serial);
                    writer.Write(key.Order);
                }
                else
                {
                    writer.WriteCompactInt(key.Serial);
                    writer.WriteCompactInt(key.Order);
                }
                if (hasLinks)
                {
                    writer.Write(key.Target);
                    writer.Write(key.Slot);
                }
            }
        }

        internal static KeyIndex Read(ModuleArchive2 owner, BinaryDataReader reader, bool wideKeys, bool hasLinks)
        {
            SortKey[] keys = new SortKey[reader.ReadCompactInt()];
            for (int i = 0; i < keys.Length; i++)
            {
                int serial = wideKeys ? reader.ReadInt32() : reader.ReadCompactInt();
                int order = wideKeys ? reader.ReadInt32() : reader.ReadCompactInt();
                int target = hasLinks ? reader.ReadInt32() : -1;
                int slot = hasLinks ? reader.ReadInt32() : -1;
                keys[i] = new SortKey(serial, order, target, slot);
            }
            return new KeyIndex(keys);
        }
    }
}
