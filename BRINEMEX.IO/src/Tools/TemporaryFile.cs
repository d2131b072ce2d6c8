/*
 * Tracks a file path in ConfigValues.Instance.TempPath whose file is deleted on an explicit
 * Dispose unless ShouldPersist is set. Constructors only choose an unused path and create nothing.
 * The static helpers create the file by copying a source file or stream into it, then set the
 * Temporary attribute. ShouldPersist clears or sets that attribute when the file exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using BRINEMEX.Infrastructure;


namespace BRINEMEX.IO.Tools
{
    [DebuggerDisplay("{FilePath}")]
    public class TemporaryFile : IDisposable
    {
        static readonly Func<string> DefaultNameGenerator = Path.GetRandomFileName;

        private bool _ShouldPersist;
        private bool disposedValue;

        public TemporaryFile() : this(null) { }
        public TemporaryFile(Func<string> nameGenerator, string extension = null) { FilePath = GenerateTemporaryFilePath(nameGenerator, extension); }
        public TemporaryFile(string extension) { FilePath = GenerateTemporaryFilePath(extension); }

        public string FilePath { get; private set; }

        public bool ShouldPersist
        {
            get { return _ShouldPersist; }
            set
            {
                // The attribute is touched only when the value actually flips and the file exists.
                // Otherwise just the flag is stored.
                if (_ShouldPersist != value && File.Exists(FilePath))
                {
                    var fileInfo = new FileInfo(FilePath);
                    if (value)
                    {
                        fileInfo.Attributes &= ~FileAttributes.Temporary;
                    }
                    else
                    {
                        fileInfo.Attributes |= FileAttributes.Temporary;
                    }
                }
                _ShouldPersist = value;
            }
        }


        public static TemporaryFile NewFile(string extension = null)
        {
            return new TemporaryFile(extension);
        }

        public static TemporaryFile CopyToTemporaryFile(string sourceFilePath, string extension = null)
        {
            return CopyToTemporaryFile(sourceFilePath, DefaultNameGenerator, extension);
        }
        public static TemporaryFile CopyToTemporaryFile(string sourceFilePath, string destinationFileName, string extension = null)
        {
            var iteration = -1;
            // The captured counter advances on each call. For "report" the generator gives
            // "report", then "report1", then "report2", and so on, for the six attempts of
            // GenerateTemporaryFilePath. With an extension, ChangeExtension then gives names such
            // as "report1.xml".
            Func<string> nameGenerator = () => { var i = iteration + 1; iteration = i; return i <= 0 ? destinationFileName : $"{destinationFileName}{iteration}"; };
            return CopyToTemporaryFile(sourceFilePath, nameGenerator, extension);
        }
        public static TemporaryFile CopyToTemporaryFile(string sourceFilePath, Func<string> nameGenerator, string extension = null)
        {
            TemporaryFile tempFile = null;
            // A missing or unreadable source throws from here, since only the write step below
            // catches failures.
            using (var stream = File.OpenRead(sourceFilePath))
            {
                tempFile = WriteToTemporaryFile(stream, nameGenerator, extension);
            }
            return tempFile;
        }
        public static TemporaryFile WriteToTemporaryFile(Stream stream, string extension = null)
        {
            return WriteToTemporaryFile(stream, DefaultNameGenerator, extension);
        }
        public static TemporaryFile WriteToTemporaryFile(Stream stream, Func<string> nameGenerator, string extension = null)
        {
            var tempFile = new TemporaryFile(nameGenerator, extension);
            try
            {
                using (var writeStream = File.OpenWrite(tempFile.FilePath))
                {
                    // A null stream leaves an empty file behind.
                    stream?.CopyTo(writeStream);
                }
                // Now mark as "temporary" to discourage OS swap-out during transitory use
                var fileInfo = new FileInfo(tempFile.FilePath);
                fileInfo.Attributes |= FileAttributes.Temporary;
            }
            catch (Exception)
            {
                // Any failure deletes the partly written file and returns null instead of
                // throwing. ShouldPersist is still false at this point.
                tempFile.Dispose();
                tempFile = null;
            }
            return tempFile;
        }
        public static string GenerateTemporaryFilePath(Func<string> nameGenerator, string extension = null)
        {
            if (nameGenerator == null) { throw new ArgumentNullException(); }

            // Six candidate names are tried. A generator that keeps returning existing names
            // exhausts them and ends in InvalidOperationException.
            var maxAttempts = 6;
            for (var i = 0; i < maxAttempts; i++)
            {
                var tempFileName = Path.Combine(ConfigValues.Instance.TempPath, nameGenerator());
                if (extension != null)
                {
                    tempFileName = Path.ChangeExtension(tempFileName, extension);
                }
                // Only existence is checked, and nothing is created here.
                if (!File.Exists(tempFileName)) { return tempFileName; }
            }
            throw new InvalidOperationException();
        }
        public static string GenerateTemporaryFilePath(string extension = null)
        {
            return GenerateTemporaryFilePath(DefaultNameGenerator, extension);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Deletion happens only on the explicit Dispose path. Delete errors are
                    // swallowed, and ShouldPersist keeps the file.
                    if ((!ShouldPersist) &&
                        File.Exists(FilePath))
                    {
                        try { File.Delete(FilePath); }
                        catch (Exception) {; }
                    }
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// The finalizer passes false, so it marks the object disposed without deleting the file.
        /// </summary>
        ~TemporaryFile()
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
