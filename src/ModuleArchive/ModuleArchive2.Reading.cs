/*
 * Opens a module archive for reading: checks the leading magic number, reads the versions, the
 * module version id and the header, and keeps the reader for the lazy Get methods. ItemCount is
 * the running total of section items written by Save.
 */
using System.Collections.Generic;
using System.IO;
using App.ResourceArchive;
using App.ResourceArchive.Entries;
using Deserialization;
using Errors;
using Persistence;

namespace ModuleArchive
{
    public partial class ModuleArchive2
    {
        private const long ArchiveMagic = 5037318119232611860L;

        public int ItemCount;

        public ModuleArchive2(Stream stream)
        {
            reader = new BinaryDataReader(stream);
            if (reader.ReadInt64() != ArchiveMagic)
            {
                reader.Close();
                throw new LoadException();
            }
            MajorVersion = reader.ReadInt32();
            MinorVersion = reader.ReadInt32();
            moduleVersionId = new System.Guid(reader.ReadBytes(16));
            header = new StateSnapshot(reader);
            indexEntryCache = new Dictionary<int, IndexEntry>();
            resourceIndexCache = new Dictionary<int, ResourceIndex>();
        }
    }
}
