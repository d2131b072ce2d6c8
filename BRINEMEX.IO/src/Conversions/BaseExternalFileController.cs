using System;
using System.Collections.Concurrent;
using System.Linq;

using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions {
    /// <summary>
    /// Common file controller functionality. Intended to be overridden or used
    /// with derived-supported import and export controllers.
    /// </summary>
    public class BaseExternalFileController : IFileControllerEx {

        /// <summary>
        /// The available api providers.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IFileProviderEx> _Providers = new ConcurrentDictionary<Guid, IFileProviderEx>();

        #region Constructors

        ///<summary>
        /// Standard class constructor
        ///</summary>
        public BaseExternalFileController() : base() {
        }
        #endregion

        #region Public Methods

        ///<summary>
        /// Adds a file provider instance to the sequence of providers available to
        /// this object. If the provider already exists and does not match the one
        /// in the cache an ArgumentException is thrown.
        ///</summary>
        ///<exception type="System.ArgumentException">Provider already exists in the cache.</exception>
        public void AddProvider(IFileProviderEx provider) {

            // GetOrAdd returns the cached provider when the ID is already present, so re-adding
            // the same instance is a no-op while a different instance under that ID throws. A null
            // provider is silently ignored.
            if ((provider != null) && (this._Providers.GetOrAdd(provider.ID, provider) != provider)) {
                throw new ArgumentException();
            }
        }

        ///<summary>
        /// Returns the File by its ID.
        ///</summary>
        public IFileProviderEx GetProvider(Guid id) {

            IFileProviderEx value;

            // Returns null rather than throwing when no provider is registered under the ID.
            if (this._Providers.TryGetValue(id, out value)) {
                return value;
            }

            return null;
        }

        public Boolean RemoveProvider(Guid filingID) {
            Boolean isSuccessful = false;

            IFileProviderEx target;
            // Only a provider actually removed from the cache is disposed, so two concurrent
            // removals of one ID dispose it once; the caller no longer owns a disposed provider
            // after a true result.
            if (this._Providers.TryRemove(filingID, out target)) {
                target.Dispose();
                isSuccessful = true;
            }

            return isSuccessful;
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose() {

            // Keys are snapshotted with ToList first so removal during the loop does not enumerate
            // a dictionary being modified; every remaining provider is disposed.
            this._Providers.Keys.ToList().ForEach(k => RemoveProvider(k));
        }
        #endregion
    }
}
