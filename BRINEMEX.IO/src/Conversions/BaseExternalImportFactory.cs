using System;

using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions {
    /// <summary>
    /// The base instance importer factory definition.
    /// </summary>
    public abstract class BaseExternalImportFactory : IExternalImportFactory {

        #region Constructors
        /// <summary>
        /// Standard class constructor.
        /// </summary>
        protected BaseExternalImportFactory( String name, Func<IFileProviderEx> generateFileProviderPrototype, String param1 = null, String param2 = null ) : base() {

            // Both a non-empty name and a prototype generator are required; the generator is
            // invoked once, here, and its result is shared by every caller of
            // GetFileProviderPrototype.
            if (String.IsNullOrEmpty(name) || (generateFileProviderPrototype == null)) {
                throw new ArgumentNullException();
            }

            this.Name = name;
            this.Param1 = param1;
            this.Param2 = param2;

            // Runs after Name and the parameters are assigned, so a generator that reads this
            // factory's properties sees them set.
            this.FileProviderPrototype = generateFileProviderPrototype();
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

        ///<summary>
        /// Get the file provider prototype from this instance.
        ///</summary>
        public IFileProviderEx GetFileProviderPrototype() {
            // Returns the same instance each call, not a new provider, so callers share its state
            // and disposal.
            return this.FileProviderPrototype;
        }

        ///<summary>
        /// The native file provider to be used for IO operations.
        ///</summary>
        protected IFileProviderEx FileProviderPrototype { get; private set; }
        #endregion
        #region Private Methods

        ///<summary>
        /// Creates an instance of the target import type resultant from the properties
        /// set by this factory.
        ///</summary>
        public abstract IExternalImporter GetImporter();
        #endregion
    }
}
