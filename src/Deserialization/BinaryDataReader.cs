/*
 * A BinaryReader that decodes 7-bit compact ints and reads length-prefixed strings at an absolute
 * stream offset.
 */
using System.IO;
namespace Deserialization
{
    internal class BinaryDataReader : System.IO.BinaryReader
    {
        public BinaryDataReader(System.IO.Stream stream) : base(stream) { }
        public int ReadCompactInt()
        {
            return base.Read7BitEncodedInt();
        }
        /// <summary>
        /// The old Position is saved and put back, so sequential reading goes on where it stopped;
        /// the stream must be seekable.
        /// </summary>
        public string ReadStringAt(int position) 
        {
            long b = BaseStream.Position;
            BaseStream.Position = position;
            string s = ReadString();
            BaseStream.Position = b;
            return s;
        }

    }
}
