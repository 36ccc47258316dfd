/*
 * Defines an internal exception type that takes a message and an inner exception. It also defines
 * a BinaryWriter whose WriteCompactInt stores ints in the 7-bit variable-length form that
 * ReadCompactInt reads.
 */
using System.IO;
namespace Errors
{
    internal class LoadException : System.Exception
    {
        public LoadException() { }
        public LoadException(string message, System.Exception innerException) : base(message, innerException) { }
        public LoadException(string format, object[] args) : base(string.Format(format, args)) { }
    }
}
namespace Serialization2
{
    internal sealed class BinaryDataWriter : System.IO.BinaryWriter
    {
        public BinaryDataWriter(System.IO.Stream stream) : base(stream) { }
        /// <summary>
        /// Values below 128 take one byte, and 300 takes two (0xAC 0x02).
        /// </summary>
        public void WriteCompactInt(int value)
        {
            Write7BitEncodedInt(value);
        }
    }
}
