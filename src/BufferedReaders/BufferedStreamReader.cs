/*
 * Reads characters from a seekable stream through a sliding window twice the chunk size, so
 * callers can peek, read and jump to an absolute character position. Fill moves the window forward
 * by dropping the oldest text. Seeking behind the window rewinds the stream, doubles the chunk
 * size and reads again from the start.
 */
using System;
using System.IO;

namespace BufferedReaders
{
    public class BufferedStreamReader : IDisposable
    {
        /// <summary>
        /// The first chunk size; the window holds two chunks.
        /// </summary>
        private const int DefaultChunkSize = 2048;

        /// <summary>
        /// Reads stream from its start in the given encoding (a byte order mark overrides it).
        /// sharedBuffer, when large enough, becomes the window, so one session can lend the same
        /// array to each source it reads.
        /// </summary>
        public BufferedStreamReader(Stream stream, System.Text.Encoding encoding, char[] sharedBuffer)
        {
            this.BaseStream = stream;
            this.buffer = sharedBuffer;
            this.Reset(DefaultChunkSize);
            this.reader = new StreamReader(stream, encoding, true);
        }

        public void Dispose()
        {
            this.reader.Dispose();
        }

        private void Reset(int growBy)
        {
            this.chunkSize += growBy;
            int required = this.chunkSize * 2;
            if (this.buffer == null || this.buffer.Length < required)
            {
                this.buffer = new char[required];
            }
            this.BaseStream.Position = 0L;
            this.bufferPosition = (this.bufferLength = (this.bufferStart = 0));
        }

        public int Position
        {
            get
            {
                return this.bufferStart + this.bufferPosition;
            }
            set
            {
                if (value < this.bufferStart)
                {
                    // Rewinding restarts decoding at character 0, and the new reader keeps the
                    // current encoding.
                    this.Reset(this.chunkSize);
                    this.reader = new StreamReader(this.BaseStream, this.reader.CurrentEncoding, true);
                }
                // Reads forward until the target is inside the window or at its end. If the text
                // runs out first, it throws with the shortfall appended as a negative number.
                while (value > this.bufferStart + this.bufferLength)
                {
                    this.bufferPosition = this.bufferLength;
                    if (!this.Fill())
                    {
                        throw new Configuration.ConfigurationException(Messages.StringTable.XXj41KveaYT(196104) + (this.bufferStart + this.bufferLength - value));
                    }
                }
                this.bufferPosition = value - this.bufferStart;
            }
        }

        private bool Fill()
        {
            int free = this.buffer.Length - this.bufferLength;
            // Slide the window so exactly chunkSize cells are free. For example, chunkSize 4,
            // buffer 8 and 6 valid gives shift 2, which moves chars 2..5 to 0..3.
            if (free <= this.chunkSize)
            {
                int shift = this.chunkSize - free;
                Array.Copy(this.buffer, shift, this.buffer, 0, this.bufferLength - shift);
                this.bufferPosition -= shift;
                this.bufferLength -= shift;
                this.bufferStart += shift;
                free += shift;
            }
            this.bufferLength += this.reader.Read(this.buffer, this.bufferLength, free);
            return this.bufferPosition < this.bufferLength;
        }

        public int Peek()
        {
            if (this.bufferPosition >= this.bufferLength && !this.Fill())
            {
                return -1;
            }
            return this.buffer[this.bufferPosition];
        }

        public int Read2()
        {
            if (this.bufferPosition >= this.bufferLength && !this.Fill())
            {
                return -1;
            }
            return this.buffer[this.bufferPosition++];
        }

        private StreamReader reader;

        public readonly Stream BaseStream;

        private char[] buffer;

        private int chunkSize;

        /// <summary>
        /// Absolute character index of buffer[0]; Position adds the cursor to it.
        /// </summary>
        private int bufferStart;

        private int bufferLength;

        private int bufferPosition;
    }
}
