/*
 * A named record of a resource index in a module archive: its id, its kind and its string values.
 * Written as name, id, kind, value count and values; the reading constructor reads the same.
 */
using Deserialization;
using ModuleArchive;
using Serialization2;

namespace ResourceIndexRecords
{
    public class MessageRecord
    {
        public readonly string Name;
        public readonly int Id;
        public readonly string[] Values;
        public readonly int Kind;

        public MessageRecord(string name, int id, string[] values, int kind)
        {
            Name = name;
            Id = id;
            Values = values ?? new string[0];
            Kind = kind;
        }

        internal MessageRecord(ModuleArchive2 archive, BinaryDataReader reader)
        {
            Name = reader.ReadString();
            Id = reader.ReadCompactInt();
            Kind = reader.ReadCompactInt();
            Values = new string[reader.ReadCompactInt()];
            for (int i = 0; i < Values.Length; i++)
                Values[i] = reader.ReadString();
        }

        internal void WriteTo(ModuleArchive2 archive, BinaryDataWriter writer)
        {
            writer.Write(Name);
            writer.WriteCompactInt(Id);
            writer.WriteCompactInt(Kind);
            writer.WriteCompactInt(Values.Length);
            foreach (string value in Values)
                writer.Write(value);
        }
    }
}
