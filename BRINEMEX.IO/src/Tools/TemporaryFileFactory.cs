/*
 * Tracks the TemporaryFile objects it creates in a queue so they can be cleaned up together.
 * GetNewFilePath and WriteToTemporaryFile create files through TemporaryFile, queue them and hand
 * back only the path. SetPersistence finds a queued file by that path and sets its ShouldPersist
 * flag, which decides whether disposal deletes it. Disposing the factory disposes the queued files
 * in creation order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using BRINEMEX.Infrastructure;


namespace BRINEMEX.IO.Tools
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class TemporaryFileFactory : IDisposable
    {
        private bool disposedValue;

        private readonly Queue<TemporaryFile> _TemporaryFiles = new Queue<TemporaryFile>();

        public TemporaryFileFactory() { }

        /// <summary>
        /// Only a path is reserved here; if the caller later writes that file, the factory's
        /// Dispose still deletes it unless persistence was set.
        /// </summary>
        public string GetNewFilePath(string extension = null)
        {
            var tempFile = TemporaryFile.NewFile(extension);
            _TemporaryFiles.Enqueue(tempFile);
            return tempFile.FilePath;
        }

        public string WriteToTemporaryFile(Stream stream, string extension = null)
        {
            var tempFile = TemporaryFile.WriteToTemporaryFile(stream, extension);
            // WriteToTemporaryFile returns null on failure; then nothing is queued and null is
            // returned.
            if (tempFile != null)
                _TemporaryFiles.Enqueue(tempFile);
            return tempFile?.FilePath;
        }

        /// <summary>
        /// Setting persistence after disposal has no effect, since the queue is empty by then.
        /// </summary>
        public void SetPersistence(string filePath, bool shouldPersist)
        {
            var fullFilePath = Path.GetFullPath(filePath);
            // Paths are compared in full form and case-insensitively; an unknown path is silently
            // ignored.
            var tempFile = _TemporaryFiles.FirstOrDefault(x => Path.GetFullPath(x.FilePath).Equals(fullFilePath, StringComparison.InvariantCultureIgnoreCase));
            if (tempFile != null)
            {
                tempFile.ShouldPersist = shouldPersist;
            }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay => $"Count = {_TemporaryFiles.Count}";

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dequeuing while disposing empties the queue, so a second pass finds nothing
                    // left to dispose.
                    while (_TemporaryFiles.Count > 0)
                    {
                        _TemporaryFiles.Dequeue().Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// The finalizer passes false, so the queued files are not disposed on this path and
        /// nothing is deleted.
        /// </summary>
        ~TemporaryFileFactory()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
