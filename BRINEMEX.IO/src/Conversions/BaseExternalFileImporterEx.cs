using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions {
    /// <summary>
    /// Common base class for all external filing data importers. Read/write results are wrapped in
    /// the declaration of a concrete class that inherits from this type and adorns it with API
    /// specific metadata (i.e. consisting of version, batch information, etc.)
    /// </summary>
    public abstract class BaseExternalFileImporterEx : IExternalImporterEx {

        #region Constructors

        /// <summary>
        /// Standard class constructor, assigns <see cref="T:Name" />.
        /// </summary>
        protected BaseExternalFileImporterEx( String name ) : base() {

            // Empty names are rejected as well as null, since Name is the only key IsSupported
            // compares against.
            if (String.IsNullOrEmpty(name)) {
                throw new ArgumentNullException();
            }
            
            this.Name = name;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name of this instance as defined by the inheriting class.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Returns whether or not the implementing source supports multiple filing imports.
        /// </summary>
        public Boolean CanImportMultiple { get; } = true;
        #endregion

        #region Public Methods

        /// <summary>
        /// Imports the input file and returns the first filing read from it, or null
        /// if none was found.
        /// </summary>
        public virtual IFilingData Import(IFileProviderEx provider, IImportContext context) {
            // ImportMultiple may be lazy; FirstOrDefault stops after the first filing, so later
            // filings in the file are not read, and an empty result gives null.
            return this.ImportMultiple(provider, context).FirstOrDefault();
        }

        /// <summary>
        /// Returns whether or not the input file type instance supports external
        /// importing into the system's previous state.
        /// </summary>
        public virtual Boolean IsSupported( IFileProviderEx provider ) {
            // Exact, case-sensitive match of SourceIdentifier against Name; a null provider
            // returns false.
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
        public abstract IEnumerable<IFilingData> ImportMultiple(IFileProviderEx provider, IImportContext context);
        #endregion
    }
}
