/*
 * Stores a file's bytes in a named memory-mapped file and reads and writes them at a shared
 * Position. Length tracks the bytes in use, separate from the mapping's fixed capacity.
 * MemoryMappedFile.CreateOrOpen opens an existing mapping with the same name, so while the
 * original is open, Clone gives a second object over the same bytes. That clone has its own
 * Position and its own SafeVirtualFileHandle, whose address VirtualFileManager uses as the file's
 * handle. Reads take a read lock, writes take a write lock, and Position and Length are accessed
 * atomically.
 */
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace MelvaBex.CATax.Library.Client.Virtualization
{
    public class VirtualFile : VirtualObject, ICloneable_<VirtualFile>
    {
        /// <summary>
        /// The capacity is guessed from the name; see EstimateCapacityRequirement.
        /// </summary>
        public VirtualFile(string fileName) : this(fileName, EstimateCapacityRequirement(fileName)) { }

        public SafeHandle SafeHandle { get; } = new SafeVirtualFileHandle();

        public VirtualFile(string fileName, long requiredCapacity) : base(fileName, VirtualObjectType.File)
        {
            // Capacity is fixed here, and Length only records how much of it is in use. The extra
            // reference on SafeHandle keeps its unmanaged block alive until Dispose releases it.
            _UnderlyingFile = MemoryMappedFile.CreateOrOpen(fileName, requiredCapacity);
            bool addRef = true;
            SafeHandle.DangerousAddRef(ref addRef);
            if (!addRef) throw new InvalidOperationException($"addRef(SafeHandle)");
        }
        /// <summary>
        /// Copies Length so the clone sees the same content, and starts the clone at Position 0
        /// wherever the source stands. The source's Length is passed as the capacity.
        /// </summary>
        protected VirtualFile(VirtualFile other) : this(other.Name, other.Length)
        {
            this.Length = other.Length;
            this.Position = 0;
        }

        public VirtualFileStream OpenStream() => new VirtualFileStream(this);

        public VirtualFile Clone() => new VirtualFile(this);

        public int Read(byte[] dstBuf)
        {
            int bytesRead = -1;
            
            _Lock.EnterReadLock();
            try
            {
                // Never maps past Length. With Length 100, Position 96 and an 8-byte buffer, the
                // view is 4 bytes. Nothing left reads nothing: a zero-length view would be the
                // rest of the mapping.
                var count = Math.Min(dstBuf.Length, Length - Position);
                if (count <= 0) return 0;
                using (var view = _UnderlyingFile.CreateViewAccessor(Position, count, MemoryMappedFileAccess.Read))
                {
                    bytesRead = view.ReadArray(0, dstBuf, 0, (int)count);
                }
                // Position moves forward only by the bytes actually read.
                if (bytesRead > 0) Position += bytesRead;
            }
            finally
            {
                _Lock.ExitReadLock();
            }

            return bytesRead;
        }

        /// <summary>
        /// Same as Read(byte[]) but fills dstBuf starting at offset. It returns the bytes copied
        /// and advances Position by that many.
        /// </summary>
        public int Read(byte[] dstBuf, int offset, int count)
        {
            int writeCount = -1;
            _Lock.EnterReadLock();
            try
            {
                // Clamps to the room left in dstBuf after offset and to the bytes left before
                // Length. Nothing left reads nothing: a zero-length view would be the rest of the
                // mapping.
                var adjustedCount = Math.Min(Math.Min(dstBuf.Length - offset, count), Length - Position);
                if (adjustedCount <= 0) return 0;
                using (var stream = _UnderlyingFile.CreateViewStream(Position, Math.Max(adjustedCount, 0), MemoryMappedFileAccess.Read))
                {
                    writeCount = stream.Read(dstBuf, offset, (int)adjustedCount);
                    Position += writeCount;
                }
            }
            finally
            {
                _Lock.ExitReadLock();
            }
            return writeCount;
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0) throw new ArgumentException(nameof(count));

            // A short read near the end leaves the rest of the array zero: with 2 bytes left,
            // ReadBytes(4) gives those 2 bytes and then two zeros. A count of zero gives an empty
            // array without touching the file.
            var bytes = new byte[count];

            if (count > 0) Read(bytes);

            return bytes;
        }

        /// <summary>
        /// Reads 4 bytes in the machine's byte order, as BitConverter uses. Bytes missing past the
        /// end read as zero.
        /// </summary>
        public int ReadInt32() => BitConverter.ToInt32(ReadBytes(sizeof(Int32)), 0);

        /// <summary>
        /// Writes the whole buffer at Position and grows Length to cover it, but leaves Position
        /// unchanged. For example, with Position 0, writing 10 bytes sets Length to 10, and a
        /// following Read returns those bytes; FromResource relies on this. Null or empty input
        /// writes nothing and returns 0.
        /// </summary>
        public int Write(byte[] srcBuf)
        {
            int countWritten = 0;
            if (srcBuf != null && srcBuf.Length > 0)
            {
                _Lock.EnterWriteLock();
                try
                {
                    // The view covers exactly the bytes being written, starting at Position.
                    using (var view = _UnderlyingFile.CreateViewAccessor(Position, srcBuf.Length))
                    {
                        view.WriteArray(0, srcBuf, 0, srcBuf.Length);
                        countWritten = srcBuf.Length;
                        Length = Math.Max(Length, Position + countWritten);
                    }
                }
                finally
                {
                    _Lock.ExitWriteLock();
                }
            }
            return countWritten;
        }
        public int Write(byte[] srcBuf, int offset, int count)
        {
            int countWritten = 0;
            if (srcBuf != null && srcBuf.Length > 0)
            {
                _Lock.EnterWriteLock();
                try
                {
                    // As Stream.Write: count bytes from srcBuf at offset go to Position, which
                    // advances past them; Length only grows.
                    var adjustedCount = Math.Min(srcBuf.Length - offset, count);
                    using (var stream = _UnderlyingFile.CreateViewStream(Position, adjustedCount, MemoryMappedFileAccess.Write))
                    {
                        stream.Write(srcBuf, offset, adjustedCount);
                        countWritten = adjustedCount;
                        Position += countWritten;
                        Length = Math.Max(Length, Position);
                    }
                }
                finally
                {
                    _Lock.ExitWriteLock();
                }
            }
            return countWritten;
        }

        /// <summary>
        /// The value is the address of this file's signature block. It is read under a temporary
        /// reference so the block can't be freed mid-read. VirtualFileManager keys its cache on
        /// this value.
        /// </summary>
        public int HandleInt32
        {
            get
            {
                bool addRef = true;
                this.SafeHandle.DangerousAddRef(ref addRef);
                if (!addRef) throw new InvalidOperationException($"HandleInt32");

                var handle = this.SafeHandle.DangerousGetHandle().ToInt32();

                this.SafeHandle.DangerousRelease();

                return handle;
            }
        }
        /// <summary>
        /// Interlocked keeps 64-bit reads and writes whole, even in 32-bit processes. Setting
        /// Position is not checked against Length.
        /// </summary>
        public long Position
        {
            get { return System.Threading.Interlocked.Read(ref _Position); }
            set { System.Threading.Interlocked.Exchange(ref _Position, value); }
        }
        public long Length
        {
            get { return System.Threading.Interlocked.Read(ref _Length); }
            set { System.Threading.Interlocked.Exchange(ref _Length, value); }
        }
        /// <summary>
        /// Computes the target from origin without clamping: with Length 100, Seek(-4, End) gives
        /// 96 and Seek(10, End) gives 110. An origin other than the three listed leaves Position
        /// unchanged.
        /// </summary>
        public long Seek(long offset, System.IO.SeekOrigin origin)
        {
            long position = Position;
            switch (origin)
            {
                case System.IO.SeekOrigin.Begin: position = offset; break;
                case System.IO.SeekOrigin.Current: position += offset; break;
                case System.IO.SeekOrigin.End: position = Length + offset; break;
            }

            Position = position;

            return Position;
        }
        /// <summary>
        /// Disposes the file and returns 1 in every case.
        /// </summary>
        public int Close()
        {
            this.Dispose();
            return 1;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Undoes the constructor's DangerousAddRef, then closes this object's view of
                    // the mapping. The disposedValue guard makes a second call do nothing.
                    this.SafeHandle.DangerousRelease();
                    _UnderlyingFile.Dispose();
                }

                disposedValue = true;
            }
        }

        #region Internal routines

        /// <summary>
        /// Names containing "fo", in any case, get 25 MB and all others get 10 MB. For example,
        /// "Info.bin" gives 25 × 1,048,576 = 26,214,400 bytes.
        /// </summary>
        internal static long EstimateCapacityRequirement(string filename) => OneMb * (Regex.IsMatch(filename, "fo", RegexOptions.IgnoreCase) ? MaxSizeInMb : DefaultFileSizeInMb);

        #endregion

        #region Private fields

        internal readonly MemoryMappedFile _UnderlyingFile = null;
        /// <summary>
        /// NoRecursion: no method here takes the lock while already holding it.
        /// </summary>
        private readonly ReaderWriterLockSlim _Lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private long _Position = 0; // zero-index based position in file
        /// <summary>
        /// Bytes in use, which may be fewer than the mapping's capacity; reads never go past this
        /// point.
        /// </summary>
        private long _Length = 0;

        private const long OneMb = 1024 * 1024;
        private const long DefaultFileSizeInMb = 10;
        private const long MaxSizeInMb = 25;

        #endregion
    }
}
