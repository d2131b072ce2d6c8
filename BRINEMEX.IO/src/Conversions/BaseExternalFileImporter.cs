using System;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions {
    /// <summary>
    /// Common base class for all external filing data importers. Read/write results are wrapped in
    /// the declaration of a concrete class that inherits from this type and adorns it with API
    /// specific metadata (i.e. consisting of version, batch information, etc.)
    /// </summary>
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public abstract class BaseExternalFileImporter : IExternalImporter {

        #region Constructors

        /// <summary>
        /// Standard class constructor, assigns <see cref="T:Name" />.
        /// </summary>
        protected BaseExternalFileImporter( String name ) : base() {

            // An empty name is rejected too, because IsSupported matches providers by exact name
            // equality and an empty name would match providers with an empty SourceIdentifier.
            if (String.IsNullOrEmpty(name)) {
                throw new ArgumentNullException();
            }
            
            this.Name = name;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Returns whether or not the implementing source supports multiple filing imports.
        /// </summary>
        public Boolean CanImportMultiple { get; protected set; }

        /// <summary>
        /// Gets the name of this instance as defined by the inheriting class.
        /// </summary>
        public String Name { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns whether or not the input file type instance supports external
        /// importing into the system's previous state.
        /// </summary>
        public virtual Boolean IsSupported( IFileProviderEx provider ) {
            // Support is decided only by exact, case-sensitive equality of the provider's
            // SourceIdentifier with this importer's Name; a null provider is never supported.
            return (provider != null) && (provider.SourceIdentifier == this.Name);
        }

        /// <summary>
        /// Performs the external data read of the input content file and returns a
        /// validation result with keyword instance storage for the process.
        /// </summary>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="FileNotFoundException"/>
        /// <exception cref="System.IO.FileLoadException" />
        /// <exception cref="ConversionErrorCode.FileReadFailure" />
        /// <exception cref="ConversionErrorCode.ValueObjectCreationFailure" />
        /// <exception cref="ConversionErrorCode.UnknownFileType" />
        /// <exception cref="ConversionErrorCode.TargetFileTypeMismatch" />
        public abstract IFilingData Import(IFileProviderEx provider, IImportContext context);
        #endregion

        /// <summary>
        /// Hidden from the debugger's member list; the DebuggerDisplay attribute on the class uses
        /// it so an importer shows as its Name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected virtual string _DebuggerDisplay {
            get { return this.Name; }
        }
    }
}
