/*
 * Opens a password-protected zip filing archive as a provider that can only be read. A prototype
 * made by CreatePrototype runs LoadFile or LoadFromStream, which scan the archive for the filing
 * XML entry and any snapshot entries. If the filing XML is found, they return a new instance built
 * from the prototype that carries that XML, the given password and the snapshots. A failure while
 * reading yields null instead of an exception. Members that would save, change identity or reload
 * throw NotSupportedException, and the dirty checks report false.
 */
namespace Modules.WinContext
{
    using FilingSecure = Secure;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security;
    using System.Threading;
    using System.Xml.Linq;
    using Ionic.Zip;
    using BRINEMEX.Infrastructure.Domain;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Infrastructure.Interfaces.Providers;
    using BRINEMEX.IO.Conversions;
    using BRINEMEX.Utilities.Parsers;
    using BRINEMEX.Utilities.Tools;

    public class ReadOnlyFileProvider : BaseFileProviderEx, IFileProvider, IDisposable
    {
        #region Constructors

        protected ReadOnlyFileProvider(string name)
            : base(name)
        {
        }

        /// <summary>
        /// This constructor alone creates the snapshot list, so instances from the name-only
        /// constructor keep _Snapshots null.
        /// </summary>
        protected ReadOnlyFileProvider(ReadOnlyFileProvider other, Guid userID)
            : base(other, userID)
        {
            _Snapshots = new List<ISnapshotData>();

        }

        #endregion

        #region Static methods

        /// <summary>
        /// Returns an instance with no filing XML and a null snapshot list; its load methods return
        /// populated copies of it.
        /// </summary>
        internal static IFileProviderEx CreatePrototype(string name, TaxTypeEnum type, short year)
        {
            return new ReadOnlyFileProvider(name)
            {
                TaxType = type,
                TaxYear = year
            };
        }
        #endregion

        #region File Loading overrides
        /// <summary>
        /// Read File
        /// </summary>
        public override IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null)
        {
            // Filing file
            IFileProviderEx provider = null;

            // Declared outside the try so the finally block can reach it when loading fails or
            // throws.
            MemoryStream fileStream = null;
            try
            {
                if (TryLoadFileIntoMemory(filePath, out fileStream))
                {
                    provider = LoadFromStream(userID, fileStream, spwd);
                }
            }
            finally
            {
                // On success the memory stream is left undisposed. On failure it is disposed here
                // if it was set, including when TryLoadFileIntoMemory returned false.
                if (provider == null)
                {
                    fileStream?.Dispose();
                }
            }

            return provider;
        }

        public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null)
        {
            IFileProviderEx result = null;
            try
            {
                using (new StreamBookmark(sourceStream, 0L))
                {
                    // The true argument keeps sourceStream open after the zip reader is disposed,
                    // so the caller still owns it.
                    using (var input = new ZipInputStream(sourceStream, true))
                    {
                        XDocument brinemexXml = null;
                        var snapshots = new List<ISnapshotData>();

                        // Uses the caller's password when one is given, otherwise the value
                        // extracted from FilingSecure.UX. Info below still records only the
                        // caller's value, which may be null.
                        input.Password = (spwd ?? FilingSecure.UX.Extract()).FromSecure();

                        ZipEntry entry = null;
                        while ((entry = input.GetNextEntry()) != null)
                        {
                            // Only the first "brinemex.bin" whose root element is "Filing" is kept.
                            // Later or non-matching copies are skipped and do not count as
                            // snapshots.
                            if (brinemexXml == null && entry.FileName == @"brinemex.bin")
                            {
                                // Extract
                                using (Stream brinemexStream = entry.OpenReader())
                                {
                                    XDocument xuFilingXML = XDocument.Load(brinemexStream);
                                    if (xuFilingXML?.Root.Name.LocalName == "Filing")
                                    {
                                        brinemexXml = xuFilingXML;
                                    }
                                }

                                // Skips the snapshot test for this entry whether or not its XML
                                // was kept.
                                continue;
                            }

                            // FileHelper.FromFileName parses the entry name into the snapshot ID
                            // and timestamp, and the whole entry is copied into a byte array.
                            if (entry.FileName.StartsWith("snpsht", StringComparison.InvariantCulture))
                            {
                                // snapshot
                                FileHelper.FromFileName(entry.FileName, out Guid snapshotID, out DateTime snapshotTimestamp);

                                // Extract
                                using (Stream snapshotStream = entry.OpenReader())
                                {
                                    using (var memory = new MemoryStream())
                                    {
                                        snapshotStream.CopyTo(memory);

                                        var snapData = new SnapshotData(snapshotID, snapshotTimestamp, memory.ToArray());

                                        snapshots.Add(snapData);
                                    }
                                }
                            }
                        }

                        // Without a Filing document, the collected snapshots are dropped and null
                        // is returned.
                        if (brinemexXml != null)
                        {
                            result = new ReadOnlyFileProvider(this, userID)
                            {
                                FilingXML = brinemexXml,
                                Info = spwd
                            };

                            // add the snapshots
                            var asOldProvider = (IFileProvider) result;
                            // The copy constructor created _Snapshots, so each AddSnapShot call
                            // succeeds and the snapshots keep their archive order.
                            snapshots.ForEach(s => asOldProvider.AddSnapShot(s));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Forget it
                result = null;
            }

            // Null when the filing entry was missing or any step threw, such as on a bad password
            // or malformed XML.
            return result;
        }

        #endregion

        #region IFileProvider members

        /// <summary>
        /// No-op, because this provider keeps no change state.
        /// </summary>
        public void SetDirty()
        {
        }

        public void SetClean()
        {
        }

        public bool IsDirty()
        {
            return false;
        }

        /// <summary>
        /// Nothing is ever modified, so the getter is fixed at false and the setter ignores its
        /// value.
        /// </summary>
        public bool SysDirty
        {
            get { return false; }
            set
            {
                // no-op
            }
        }

        /// <summary>
        /// Reload and persistence members throw NotSupportedException; loading goes through
        /// LoadFromStream instead.
        /// </summary>
        public BrinemexErrorCodes LoadFile()
        {
            throw new NotSupportedException(nameof(LoadFile));
        }

        public void LoadFileFromXml(XDocument xml)
        {
            throw new NotSupportedException(nameof(LoadFileFromXml));
        }

        public void RefreshFilingInfo()
        {
            throw new NotSupportedException(nameof(RefreshFilingInfo));
        }

        public void PersistFiling()
        {
            throw new NotSupportedException(nameof(PersistFiling));
        }

        /// <summary>
        /// Both shorter overloads end in the three-argument overload, which throws.
        /// </summary>
        public void SavePermanentFile(string fileName)
        {
            this.SavePermanentFile(fileName, null, 0);
        }

        public void SavePermanentFile()
        {
            this.SavePermanentFile(null);
        }

        public void SavePermanentFile(string fileName, string taxType, short taxYear)
        {
            throw new NotSupportedException(nameof(SavePermanentFile));
        }

        /// <summary>
        /// Returns the password passed to LoadFromStream, or null if none was given or this
        /// instance is a prototype.
        /// </summary>
        public SecureString GetUserInfo()
        {
            return this.Info;
        }

        public string SuggestFileName()
        {
            throw new NotSupportedException(nameof(SuggestFileName));
        }

        public void ChangeUserPassword(string newPassword)
        {
            throw new NotSupportedException(nameof(ChangeUserPassword));
        }

        public void UpdateFilingID(Guid newID)
        {
            throw new NotSupportedException(nameof(UpdateFilingID));
        }

        public IEnumerable<ISnapshotData> GetSnapshots()
        {
            return this._Snapshots;
        }

        /// <summary>
        /// Returns false for a null snapshot or when the list was never created, as on prototypes.
        /// </summary>
        public bool AddSnapShot(ISnapshotData snapshot)
        {
            if (snapshot != null && this._Snapshots != null)
            {
                this._Snapshots.Add(snapshot);
                return true;
            }
            return false;
        }

        public bool DeleteSnapShot(Guid snapshotID)
        {
            throw new NotSupportedException(nameof(DeleteSnapShot));
        }

        public ISnapshotData GetSnapshot(Guid snapshotID)
        {
            // The null-conditional yields null on prototypes; otherwise it returns the first
            // snapshot with a matching ID, or null.
            return this._Snapshots?.FirstOrDefault(s => s.SnapshotID == snapshotID);
        }

        /// <summary>
        /// Null on instances from the name-only constructor; assigned once in the copy constructor.
        /// </summary>
        internal readonly List<ISnapshotData> _Snapshots;

        internal SecureString Info
        {
            get;
            private set;
        }

        public Guid FilingID
        {
            get { throw new NotSupportedException(nameof(FilingID)); }
        }

        public string FileSchema
        {
            get { throw new NotSupportedException(nameof(FileSchema)); }
        }

        /// <summary>
        /// Are we actually HAVING a perm file?
        /// </summary>
        public bool HasPermanentFile
        {
            // A plain stored flag that nothing in this class sets or reads.
            get; set;
        }

        public string ZipFileName
        {
            get { throw new NotSupportedException(nameof(ZipFileName)); }
            set { throw new NotSupportedException(nameof(ZipFileName)); }
        }

        public string PermFileName
        {
            get { throw new NotSupportedException(nameof(PermFileName)); }
            set { throw new NotSupportedException(nameof(PermFileName)); }
        }

        public string ProductVersion { get; protected set; }

        public XDocument FilingXML { get; protected set; }

        /// <summary>
        /// Each instance creates its own lock; this class never takes it.
        /// </summary>
        public System.Threading.ReaderWriterLockSlim XmlLock { get; } = new ReaderWriterLockSlim();

        #endregion
    }
}
