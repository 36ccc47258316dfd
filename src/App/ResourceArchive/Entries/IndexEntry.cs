/*
 * Describes one archive entry: a name, a 16-byte reserved block, a 16-byte MD5 checksum of the
 * entry's file and a streamed flag. WriteEntry writes that body to the archive stream, computing
 * the checksum from the file if none was given. It also records the body's offset, which
 * WriteHeader writes along with the id. VerifyHash later hashes the file again and compares the
 * result with the stored checksum.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Messages;
using ModuleArchive;
using Persistence;
using ModuleStartup;
using Serialization2;

namespace App.ResourceArchive.Entries
{
    public partial class IndexEntry
    {
        public readonly int Id;

        private int position;

        private ModuleArchive2 archive;

        private string name;

        private byte[] reserved;

        private byte[] hash;

        private bool canStream;

        private bool streamed;

        private readonly string filePath;

        /// <summary>
        /// Eight bytes: the Id and position integers that WriteHeader writes.
        /// </summary>
        public static Int32 Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return 8;
            }
        }

        /// <summary>
        /// Passes name for both of the other constructor's string parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IndexEntry(ModuleArchive2 archive, String name, byte[] reserved, byte[] hash)
			: this(archive, name, name, reserved, hash)
		{
            Initializer.EnsureInitialized();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public byte[] GetHash()
        {
            return hash;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteEntry(BinaryDataWriter writer)
        {
            // Saved before writing so WriteHeader can point at this body.
            position = (Int32)writer.BaseStream.Position;
            writer.Write(name);
            // A missing reserved block is written as 16 zero bytes, so the body keeps its fixed
            // size.
            if (reserved == null)
            {
                reserved = new byte[16];
            }
            if (hash == null)
            {
                // The checksum is computed from the file only when none was supplied. If the file
                // cannot be opened or read, 16 zero bytes are used so the body is still written.
                try
                {
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        MD5 md5 = MD5.Create();
                        hash = md5.ComputeHash(stream);
                    }
                }
                catch
                {
                    hash = new byte[16];
                }
            }
            writer.Write(reserved);
            writer.Write(hash);
            // One byte for the streamed flag: 1 when set, otherwise 0.
            writer.Write(streamed ? (byte)1 : (byte)0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteHeader(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public String GetName()
        {
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetName(String value)
        {
            name = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public Boolean IsStreamed()
        {
            return streamed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkStreamed()
        {
            // Only entries allowed to stream may be marked.
            if (!canStream)
            {
                throw new InvalidOperationException();
            }
            streamed = true;
            // Marking one entry also sets the Streamed flag on the whole archive's header.
            archive.Header.Kind |= StateSnapshot.StateKind.Streamed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VerifyHash()
        {
            bool result;
            try
            {
                // Any failure, such as a missing file or no stored hash, ends in the catch block
                // and returns false.
                using (FileStream stream = new FileStream(filePath, FileMode.Open))
                {
                    byte[] computed = MD5.Create().ComputeHash(stream);
                    result = true;
                    // Both values are 16-byte MD5 digests; the first differing byte ends the check
                    // with false.
                    for (int i = 0; i < 16; i++)
                    {
                        if (computed[i] != hash[i])
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ToString()
        {
            // Formats Id and position with a pattern taken from the string table.
            return String.Format(StringTable.XXj41KveaYT(3612), Id, position);
        }
    }
}
