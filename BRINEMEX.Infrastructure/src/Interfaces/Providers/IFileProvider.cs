/*
 * IFileProvider wraps one open filing: its XDocument and a lock for it, dirty flags,
 * permanent-file saving, password and ID changes, and snapshots. IFileProviderEx is a lighter
 * source handle, loaded from a path or a stream, that exposes that stream and its encoding.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{  
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IFileProvider : System.IDisposable
    {
        /// <summary>
        /// ReaderWriterLockSlim admits many readers or one writer at a time. By default,
        /// re-entering it on the same thread throws LockRecursionException.
        /// </summary>
        ReaderWriterLockSlim XmlLock { get; }
        void SetDirty();
        void SetClean();
        bool IsDirty();
        bool SysDirty { get; set; }
        TaxTypeEnum TaxType { get; }
        short TaxYear { get; }
        System.Guid FilingID { get; }
        string FileSchema { get; }
        bool HasPermanentFile { get; set; }
        string ZipFileName { get; set; }
        string PermFileName { get; set; }
        string ProductVersion { get; }
        XDocument FilingXML { get; }
        /// <summary>
        /// LoadFile returns a BrinemexErrorCodes value, while LoadFileFromXml takes an already
        /// parsed XDocument and returns nothing.
        /// </summary>
        BrinemexErrorCodes LoadFile();
        void LoadFileFromXml(XDocument xml);
        void RefreshFilingInfo();
        void PersistFiling();
        void SavePermanentFile(string fileName);
        /// <summary>
        /// Three overloads: no arguments, a file name, or a file name with the tax type as a string
        /// and a year.
        /// </summary>
        void SavePermanentFile();
        void SavePermanentFile(string fileName, string taxType, short taxYear);
        SecureString GetUserInfo();
        string SuggestFileName();
        void ChangeUserPassword(System.String newPassword);
        void UpdateFilingID(System.Guid newID);
        IEnumerable<ISnapshotData> GetSnapshots();
        bool AddSnapShot(ISnapshotData snapshot);
        bool DeleteSnapShot(System.Guid snapshotID);
        ISnapshotData GetSnapshot(System.Guid snapshotID);
    }

    public interface IFileProviderEx : System.IDisposable
    {
        System.Guid UserID { get; }
        System.Guid ID { get; }
        TaxTypeEnum TaxType { get; }
        short TaxYear { get; }
        string SourceIdentifier { get; }
        /// <summary>
        /// Both loaders return an IFileProviderEx, and the SecureString argument is optional.
        /// </summary>
        IFileProviderEx LoadFile(System.Guid userID, string filePath, SecureString spwd = null);
        IFileProviderEx LoadFromStream(System.Guid userID, Stream sourceStream, SecureString spwd = null);
        Stream UnderlyingStream { get; }
        Encoding UnderlyingStreamEncoding { get; }
    }
}
