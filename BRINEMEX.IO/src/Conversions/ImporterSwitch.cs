using System;
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions
{
    /// <summary>
    /// An importer that switches between several importers based on a key
    /// </summary>
    /// <remarks>
    /// This is different than a concat in that it passes along the logic
    /// to the available importers base on the key from the provider
    /// </remarks>
    /// <typeparam name="TKey">The type of selector key</typeparam>
    public class ImporterSwitch<TKey> : IExternalImporter
    {
        /// <summary>
        /// Keys map to exactly one importer; registering the same key twice throws from
        /// Dictionary.Add.
        /// </summary>
        private readonly IDictionary<TKey, IExternalImporter> _Importers = new Dictionary<TKey, IExternalImporter>();
        /// <summary>
        /// Used both when the key is missing and when the keyed importer rejects the provider.
        /// </summary>
        private IExternalImporter _DefaultImporter;
        private Action<IFileProviderEx> _DefaultAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImporterSwitch&lt;TKey&gt;"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="selector">The selector.</param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public ImporterSwitch(string name, Func<IFileProviderEx, TKey> selector)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException();
            }

            Name = name;
            GetKey = selector;
        }

        /// <summary>
        /// Create a new ImporterSwitch
        /// </summary>
        /// <param name="name"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">When name is null or empty</exception>
        public static ImporterSwitch<TKey> Create(string name, Func<IFileProviderEx, TKey> selector)
        {
            return new ImporterSwitch<TKey>(name, selector);
        }

        /// <summary>
        /// see<see cref="IExternalImporter.Name"/>
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// see<see cref="IExternalImporter.CanImportMultiple"/>
        /// </summary>
        public bool CanImportMultiple { get; }

        /// <summary>
        /// see<see cref="IExternalImporter.IsSupported"/>
        /// </summary>
        public bool IsSupported(IFileProviderEx provider)
        {
            // The provider's source identifier must equal this switch's name, and some importer
            // (keyed or default) must resolve.
            return (Name == provider.SourceIdentifier) && (_GetImporter(provider) != null);
        }

        /// <summary>
        /// see<see cref="IExternalImporter.Import"/>
        /// </summary>
        public IFilingData Import(IFileProviderEx provider, IImportContext context)
        {
            // Both arguments are required even when the resolved importer would not use the
            // context.
            if (provider == null || context == null)
            {
                throw new ArgumentNullException();
            }

            IFilingData data = null;
            IExternalImporter importer = _GetImporter(provider);
            if (importer != null)
            {
                data = importer.Import(provider, context);
            }
            else
            {
                // The default action runs only when neither a keyed nor a default importer is
                // available; it does not stop the exception below.
                _DefaultAction?.Invoke(provider);
            }

            // A missing importer and an importer returning null both end here, so callers always
            // get data or an exception.
            if (data == null)
            {
                throw new ConversionException(ConversionErrorCode.NoDataProduced);
            }

            return data;
        }

        protected IExternalImporter _GetImporter(IFileProviderEx provider)
        {
            IExternalImporter result = null;

            // The selector is called on every lookup, including from IsSupported, so it should be
            // cheap and give the same key for the same provider.
            var key = GetKey(provider);
            // A null key makes TryGetValue throw here, because this switch has no catch around the
            // lookup.
            if (!_Importers.TryGetValue(key, out result) || !result.IsSupported(provider))
            {
                ConversionCore.TraceVerboseMessage($"ImporterSwitch failed to match key='{key}'");
                // A keyed importer that rejects the provider falls back to the default rather than
                // failing.
                result = _DefaultImporter;
            }

            // Result is already the default when lookup failed, so this only matters if a null
            // importer was registered under the key.
            return result ?? _DefaultImporter;
        }

        /// <summary>
        /// Register an importer to use when a matching key is encountered
        /// </summary>
        /// <param name="key"></param>
        /// <param name="importer"></param>
        /// <returns></returns>
        public ImporterSwitch<TKey> RegisterImporter(TKey key, IExternalImporter importer)
        {
            ConversionCore.TraceVerboseMessage($"ImporterSwitch '{Name}' registering key='{key}'");

            // A null importer may be registered here; lookup then falls through to the default.
            _Importers.Add(key, importer);
            return this;
        }

        /// <summary>
        /// Register the default importer that is used when a matching key is not found
        /// </summary>
        /// <param name="importer"></param>
        /// <returns></returns>
        public ImporterSwitch<TKey> RegisterDefault(IExternalImporter importer)
        {
            ConversionCore.TraceVerboseMessage($"ImporterSwitch '{Name}' registering default");

            // Calling this again replaces the previous default.
            _DefaultImporter = importer;
            return this;
        }

        /// <summary>
        /// Register a default action to take when the key cannot be resolved to an importer
        /// </summary>
        /// <param name="defaultAction"></param>
        /// <returns></returns>
        public ImporterSwitch<TKey> RegisterDefaultAction(Action<IFileProviderEx> defaultAction)
        {
            ConversionCore.TraceVerboseMessage($"ImporterSwitch '{Name}' registering default action");

            _DefaultAction = defaultAction;
            return this;
        }

        protected Func<IFileProviderEx, TKey> GetKey { get; private set; }
    }
}
