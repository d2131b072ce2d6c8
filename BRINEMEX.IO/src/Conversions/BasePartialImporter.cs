using System;
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions {
    /// <summary>
    /// A data extraction source instance.
    /// </summary>
    public abstract class BasePartialImporter : IPartialImporter {

        #region Constructors

        /// <summary>
        /// Standard class constructor, assigns <see cref="T:Name" />.
        /// </summary>
        protected BasePartialImporter( String name ) : base() {

            // Empty names are rejected because IsSupported compares SourceIdentifier to Name by
            // exact equality.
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
        #endregion 

        #region Public Methods

        /// <summary>
        /// Exact, case-sensitive name match; null provider is unsupported.
        /// </summary>
        public virtual Boolean IsSupported( IFileProviderEx provider ) {
            return (provider != null) && (provider.SourceIdentifier == this.Name);
        }

        /// <summary>
        /// Implements the parsing of the instance records 
        /// </summary>
        /// <exception cref="ConversionException">Primary conversion error
        /// source.</exception>
        /// <exception cref="ConversionErrorCode.TaxTypeMismatch"/>
        public abstract IEnumerable<IStructureData> Import( IFileProviderEx provider, IImportContext context );
        #endregion
    }
}
