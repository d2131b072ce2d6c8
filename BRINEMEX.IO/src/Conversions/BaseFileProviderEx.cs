using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Extensions;

namespace BRINEMEX.IO.Conversions {

    /// <summary>
    /// Various raw filing data reader data structure management.
    /// </summary>
    public abstract class BaseFileProviderEx : IFileProviderEx {

        #region Constructors
        ///<summary>
        /// Standard class constructor
        ///</summary>
        private BaseFileProviderEx() : base() {
        }

        /// <summary>
        /// Standard class constructors.
        /// </summary>
        /// <param name="name">The source resource identifier.</param>
        protected BaseFileProviderEx( String name ) : base() {
            
            // Unlike the importers, an empty name is allowed here; only null is rejected.
            if (name == null) {
                throw new ArgumentNullException();
            }

            this.SourceIdentifier = name;
        }
        
        ///<summary>
        /// Creates a freestanding instance copy of <paramref name="other"/>. Intended to be used
        /// in controller conversions between deferred stream and disk access to entire filings.
        ///</summary>
        protected BaseFileProviderEx( BaseFileProviderEx other, Guid userID ) {

            // The copy gets a new ID from the property initializer and the given userID, not those
            // of other.
            if (other == null) {
                throw new ArgumentNullException();
            }

            this.UserID = userID;
            this.SourceIdentifier = other.SourceIdentifier;
            this.TaxType = other.TaxType;
            this.TaxYear = other.TaxYear;

            // The stream contents are copied into a private MemoryStream, so disposing either
            // provider leaves the other's stream open.
            if (other.UnderlyingStream != null) {
                this.UnderlyingStream = new MemoryStream();
                other.UnderlyingStream.FullCopyStreamTo(this.UnderlyingStream);
            }

            this.UnderlyingStreamEncoding = other.UnderlyingStreamEncoding;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the globally-unqiue identifier for this resource.
        /// </summary>
        public Guid ID { get; } = Guid.NewGuid();

        /// <summary>
        /// Gets the user's globally-unique identifier.
        /// </summary>
        public Guid UserID { get; private set; }

        /// <summary>
        /// Returns the source resource identifier.
        /// </summary>
        public String SourceIdentifier { get; protected set; }

        /// <summary>
        /// Returns the tax type of the underlying resource if one was found.
        /// </summary>
        public TaxTypeEnum TaxType { get; protected set; }

        /// <summary>
        /// Returns the tax year of the underlying resource if one was found.
        /// </summary>
        public Int16 TaxYear { get; protected set; }

        /// <summary>
        /// Gets or sets the backing stream containing the file's contents.
        /// </summary>
        public Stream UnderlyingStream { get; protected set; }

        /// <summary>
        /// Gets or sets the encoding type used for reading and writing from.
        /// </summary>
        public Encoding UnderlyingStreamEncoding { get; protected set; } = Encoding.UTF8;
        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the file at <paramref name="filePath"/> for the given user.
        /// </summary>
        /// <param name="spwd">An optional password.</param>
        public abstract IFileProviderEx LoadFile(Guid userID, String filePath, SecureString spwd = null);

        /// <summary>
        /// Loads the contents of <paramref name="sourceStream"/> for the given user.
        /// </summary>
        /// <param name="spwd">An optional password.</param>
        public abstract IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null);
        #endregion

        public void Dispose() {

            this.Dispose(true);
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( Boolean disposing ) {

            // Closing the stream and clearing the property makes a second Dispose a no-op.
            if (disposing && (this.UnderlyingStream != null)) {
                this.UnderlyingStream.Close();
                this.UnderlyingStream = null;
            }
        }

        /// <summary>
        /// Returns false, not an exception, when the file is missing or any read fails; on success
        /// the stream is rewound to position 0 and the caller owns it.
        /// </summary>
        protected virtual Boolean TryLoadFileIntoMemory(String filePath, out MemoryStream memoryStream) {

            memoryStream = null;

            try {
                if (File.Exists(filePath)) {
                    // FileShare.Read lets other readers keep the file open while it is copied.
                    using (var fileStream = new FileStream(filePath, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read)) {
                        memoryStream = new MemoryStream();

                        fileStream.CopyTo(memoryStream);
                        memoryStream.Rewind();
                    }
                }
            }
            catch (Exception) {
                // A partially filled stream is discarded so a failed read never yields a truncated
                // stream.
                if (memoryStream != null) {
                    memoryStream.Dispose();
                    memoryStream = null;
                }
            }

            return (memoryStream != null);
        }

        /// <summary>
        /// Returns whether or not the extension of the file name contained in <paramref name="filePath"/>
        /// matches the specified pattern <paramref name="extensionPattern"/>. The extension is returned --
        /// regardless of whether or not it matches the specified pattern.
        /// </summary>
        protected Boolean IsKnownExtension(String filePath, String extensionPattern, out String ext ) {

            ext = null;
            var isKnown = false;

            if (!String.IsNullOrEmpty(filePath)) {
                
                // GetExtension includes the leading dot, e.g. "a.dat" gives ".dat", so patterns
                // must allow for it.
                ext = Path.GetExtension(filePath);
                // Regex.IsMatch finds a match anywhere unless the pattern is anchored.
                isKnown = Regex.IsMatch(ext, extensionPattern);
            }

            return isKnown;
        }
    }
}
