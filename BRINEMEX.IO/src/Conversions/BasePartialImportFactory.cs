using System;

using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions {
    /// <summary>
    /// The base instance importer factory definition.
    /// </summary>
    public abstract class BasePartialImportFactory : IPartialImportFactory {

        #region Constructors

        /// <summary>
        /// Standard class constructor.
        /// </summary>
        protected BasePartialImportFactory( String name, Func<IFileProviderEx> generateFileProviderPrototype, String param1 = null, String param2 = null ) : base() {

            if (String.IsNullOrEmpty(name) || (generateFileProviderPrototype == null)) {
                throw new ArgumentNullException();
            }

            this.Name = name;
            this.FileProviderPrototype = generateFileProviderPrototype();
            this.Param1 = param1;
            this.Param2 = param2;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The name of the import type that this instance provides.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// An optional string parameter that may change in behaviour based on the
        /// inheriting result after running the constructor.
        /// </summary>
        public String Param1 { get; private set; }

        /// <summary>
        /// An optional string parameter that may change in behaviour based on the
        /// inheriting result after running the constructor.
        /// </summary>
        public String Param2 { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Get the file provider prototype from this instance.
        /// </summary>
        public IFileProviderEx GetFileProviderPrototype() {
            return this.FileProviderPrototype;
        }

        /// <summary>
        /// The native file provider to be used for IO operations.
        /// </summary>
        protected IFileProviderEx FileProviderPrototype { get; private set; }
        #endregion
        #region Private Methods

        /// <summary>
        /// Creates an instance of the target import type resultant from the properties
        /// set by this factory.
        /// </summary>
        public abstract IPartialImporter GetImporter();
        #endregion
    }
}
