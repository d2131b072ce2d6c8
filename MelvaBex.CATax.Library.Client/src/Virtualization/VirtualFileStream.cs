/*
 * Exposes a VirtualFile as a System.IO.Stream, passing reads, writes, seeks, Position and Length
 * through to it. Flush does nothing because writes already land in the memory-mapped file.
 */
using System.IO;

namespace MelvaBex.CATax.Library.Client.Virtualization
{
    public class VirtualFileStream : Stream
    {
        private readonly VirtualFile _UnderlyingFile;

        public VirtualFileStream(VirtualFile file) => _UnderlyingFile = file;

        #region Stream
        public override bool CanRead => _UnderlyingFile != null;
        public override bool CanSeek => _UnderlyingFile != null;
        public override bool CanWrite => _UnderlyingFile != null;

        public override long Length => _UnderlyingFile.Length;
        public override long Position { get { return _UnderlyingFile.Position; } set { _UnderlyingFile.Position = value; } }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => _UnderlyingFile.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _UnderlyingFile.Seek(offset, origin);
        /// <summary>
        /// Changes only the Length counter. The mapping's capacity stays as created, and no bytes
        /// are cleared.
        /// </summary>
        public override void SetLength(long value) { _UnderlyingFile.Length = value; }
        public override void Write(byte[] buffer, int offset, int count) { _UnderlyingFile.Write(buffer, offset, count); }
        /// <summary>
        /// Closes through VirtualFileManager by handle, so only a file registered by OpenFile is
        /// removed and disposed. Any other file is left open.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) // closes underlying stream AND marks handle for deletion
                VirtualFileManager.Instance.CloseFile(_UnderlyingFile.HandleInt32);
        }
        #endregion
    }
}
