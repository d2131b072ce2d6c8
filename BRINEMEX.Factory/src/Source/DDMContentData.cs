namespace BRINEMEX.Factory.Source
{
    using System;
    using System.IO;
    using Ionic.Zip;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;

    /// <summary>
    /// Object to Parsers DDM Data in content file.
    /// </summary>
    public class DDMContentData : IDisposable
    {
        internal const string RULES_ENTRY = "RULES";
        internal const string DESC_ENTRY  = "DESC";

        private ZipFile _ZipFile;
        private readonly string _Path;

        /// <summary>
        /// Initializes a new instance of the <see cref="DDMContentData"/> class.
        /// </summary>
        /// <param name="path">file path of the content file</param>
        protected DDMContentData(string path)
        {
            // An empty or whitespace path is refused here so that the stored full path is always
            // set.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException();
            }
            this._Path = Path.GetFullPath(path);
        }

        /// <summary>
        /// Opens the content data file for the specified ITaxContext.
        /// </summary>
        /// <param name="taxContext">
        /// The ITaxContext for which to obtain a content data file.
        /// </param>
        /// <param name="sourcePath">
        /// The source directory containing the content data file.
        /// </param>
        /// <returns>
        /// An initialized DDMContentData object.
        /// </returns>
        internal static DDMContentData Open(ITaxContext taxContext, string sourcePath)
        {
            // A null context gives null rather than an exception.
            DDMContentData contentData = null;

            if (taxContext != null)
            {
                var path = GetContentDataPath(taxContext, sourcePath);

                // So, old behavior of the BRINEMEX-Core when a content data
                // file does not exist for a given year is it will
                // fallback to using the content file for the previous year
                // for the same tax type.
                //
                // If a content data for a year does not exist then we will
                // fallback to the previous year's content data.
                //
                if (!File.Exists(path) && taxContext.TaxMode != TaxTypeEnum.Personal && !ConfigValues.Instance.IsCompiler)
                {
                    // This fallback does not check that the previous year's file exists; a missing
                    // file becomes a new empty archive in OpenZipFile.
                    path = GetContentDataPath(
                        new TaxContext(taxContext.TaxMode, (short)(taxContext.Year - 1), taxContext.Language),
                        sourcePath);
                }

                contentData = new DDMContentData(path);
                // Opening early means a later GetEntry or Save works on the same archive instance.
                contentData.OpenZipFile();
            }

            return contentData;
        }

        #region IDisposable Members

        /// <summary>
        /// Performs any necessary disposal logic for the object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Performs the actual object disposal.
        /// </summary>
        /// <param name="disposing">The Dispose() call state flag.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free Managed Resources
                if (this._ZipFile != null)
                {
                    this._ZipFile.Dispose();
                    // Set to null so a later GetEntry or Save reopens the file instead of using a
                    // disposed archive.
                    this._ZipFile = null;
                }
            }
        }

        /// <summary>
        /// Gets a named entry.
        /// </summary>
        /// <param name="entryName">The name of the entry.</param>
        /// <returns>A Stream containing entry data.</returns>
        internal Stream GetEntry(string entryName)
        {
            Stream entry = null;

            try
            {
                // Opened lazily, so an entry can still be read after Dispose.
                this.OpenZipFile();

                if (this._ZipFile != null && this._ZipFile.ContainsEntry(entryName))
                {
                    entry = this._ZipFile[entryName].OpenReader();
                }
            }
            catch (Exception)
            {
                // Swallow any exception.
            }

            return entry;
        }

        /// <summary>
        /// Saves the specified stream to an entry in the zip file.
        /// </summary>
        /// <param name="entryName">The name of the entry to save the stream to.</param>
        /// <param name="stream">The data to save.</param>
        internal void Save(string entryName, Stream stream)
        {
            this.OpenZipFile();

            if (!string.IsNullOrWhiteSpace(entryName) && stream != null)
            {
                // Each Save rewrites the whole archive to disk; adding a name that already exists
                // makes AddEntry throw.
                this._ZipFile.AddEntry(entryName, stream);
                this.SaveZipFile();
            }
        }

        /// <summary>
        /// Builds an appropriate path to the content data file.
        /// </summary>
        /// <param name="taxContext">The ITaxContext for which to obtain a content data file.</param>
        /// <param name="sourcePath">The source directory containing the content data file.</param>
        /// <returns>The content data file path.</returns>
        public static string GetContentDataPath(ITaxContext taxContext, string sourcePath)
        {
            if (taxContext == null)
            {
                throw new ArgumentNullException();
            }

            // A missing or non-existent source folder falls back to the configured root.
            if (string.IsNullOrWhiteSpace(sourcePath) || !Directory.Exists(sourcePath))
            {
                sourcePath = ConfigValues.Instance.RootPath;
            }

            // Example: Corporate and 2023 give "Corporate-2023d.dt"; the "d" keeps these files
            // apart from the ContentData files.
            return Path.Combine(sourcePath, string.Format("{0}-{1}d.dt", taxContext.TaxMode, taxContext.Year));
        }

        /// <summary>
        /// Initializes the private _ZipFile member with an opened zip file.
        /// </summary>
        private void OpenZipFile()
        {
            if (this._ZipFile == null)
            {
                // A missing file starts as a new empty archive with the same password and
                // encryption, and is only written on the first Save.
                if (File.Exists(this._Path))
                {
                    this._ZipFile = ZipFile.Read(this._Path);
                    this._ZipFile.Password = CreatePwd();
                }
                else
                {
                    this._ZipFile = new ZipFile
                    {
                        Password = CreatePwd(),
                        CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed,
                        Encryption = EncryptionAlgorithm.WinZipAes256,
                    };
                }
            }
        }

        /// <summary>
        /// Saves the zip file to disk.
        /// </summary>
        private void SaveZipFile()
        {
            if (this._ZipFile != null)
            {
                this._ZipFile.Save(this._Path);
            }
        }

        /// <summary>
        /// Builds the zip file password.
        /// </summary>
        /// <returns>The zip file password.</returns>
        private static string CreatePwd()
        {
            // The order of the parts forms the password; any change makes existing archives
            // unreadable.
            return RndS[4] + RndS[3] + RndS[1] + RndS[14] + RndS[9] + RndS[7];
        }

        private static readonly string[] RndS =
        {
            "<part-0>", "<part-1>", "<part-2>", "<part-3>", "<part-4>", "<part-5>", "<part-6>", "<part-7>",
            "<part-8>", "<part-9>", "<part-10>", "<part-11>", "<part-12>", "<part-13>", "<part-14>",
        };
    }
}
