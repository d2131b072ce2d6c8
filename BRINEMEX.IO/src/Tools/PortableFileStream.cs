/*
 * Presents a PortableFile as a Stream over its decoded bytes. Each constructor ends in the
 * PortableFile one, which decodes Content into a MemoryStream. Every Stream member then forwards
 * to that MemoryStream, while File keeps the source object. Writes change only those in-memory
 * bytes, never File.Content.
 */
using System;
using System.IO;

using BRINEMEX.IO.Extensions;

namespace BRINEMEX.IO.Tools
{
    public class PortableFileStream : Stream
    {
        private PortableFileStream() { }

        public PortableFileStream(String serialized) : this(PortableFile.Deserialize(serialized)) { }

        public PortableFileStream(Stream source) : this(PortableFile.Deserialize(source)) { }
        
        public PortableFileStream(PortableFile file)
        {
            // The string and stream constructors arrive here with null when deserializing yields
            // no file, so input that cannot be parsed throws ArgumentNullException.
            if (file == null) { throw new ArgumentNullException(); }

            this.File = file;
            // A MemoryStream built over a given array cannot grow, so writes past the decoded
            // length, or a SetLength beyond it, throw NotSupportedException.
            this.UnderlyingStream = new MemoryStream(this.File.GetDecodedBytes());
            this.UnderlyingStream.Rewind();
        }

        public PortableFile File { get; private set; }

        public Stream UnderlyingStream { get; private set; }

        public override void Flush()
        {
            UnderlyingStream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return UnderlyingStream.Seek(offset,origin);
        }

        public override void SetLength(long value)
        {
            UnderlyingStream.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return UnderlyingStream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            UnderlyingStream.Write(buffer, offset, count);
        }

        public override bool CanRead
        {
            get
            {
                return this.UnderlyingStream.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return this.UnderlyingStream.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return this.UnderlyingStream.CanWrite;
            }
        }

        public override long Length
        {
            get
            {
                return this.UnderlyingStream.Length;
            }
        }

        public override long Position
        {
            get
            {
                return this.UnderlyingStream.Position;
            }
            set
            {
                UnderlyingStream.Position = value;
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Only the MemoryStream is disposed. File stays usable, so
                // PortableFile.Deserialize can still copy it from a disposed instance.
                UnderlyingStream.Dispose();
            }
        }

        public override void Close()
        {
            UnderlyingStream.Close();
        }
    }
}
