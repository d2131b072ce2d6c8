using System;
using System.Collections.Generic;
using System.Linq;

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
    public class PartialImporterSwitch<TKey> : IPartialImporter
    {
        private readonly IDictionary<TKey, IPartialImporter> _Importers = new Dictionary<TKey, IPartialImporter>();
        private IPartialImporter _DefaultImporter;
        private Action<IFileProviderEx> _DefaultAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartialImporterSwitch&lt;TKey&gt;"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="selector">The selector.</param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public PartialImporterSwitch(string name, Func<IFileProviderEx, TKey> selector)
        {
            // Unlike the full importer switch, a null selector is rejected here instead of failing
            // on first lookup.
            if (string.IsNullOrEmpty(name) || selector == null)
            {
                throw new ArgumentNullException();
            }

            Name = name;
            GetKey = selector;
        }
        
        /// <summary>
        /// Create a new PartialImporterSwitch
        /// </summary>
        /// <param name="name"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">When name or selector is null</exception>
        public static PartialImporterSwitch<TKey> Create(string name, Func<IFileProviderEx, TKey> selector)
        {
            return new PartialImporterSwitch<TKey>(name, selector);
        }

        /// <summary>
        /// Register an importer to use when a matching key is encountered
        /// </summary>
        /// <param name="key"></param>
        /// <param name="importer"></param>
        /// <returns></returns>
        public PartialImporterSwitch<TKey> RegisterImporter(TKey key, IPartialImporter importer)
        {
            // Null importers are silently ignored, so lookup for that key falls to the default.
            if (importer != null)
            {
                ConversionCore.TraceVerboseMessage($"PartialImporterSwitch '{Name}' registering key='{key}'");

                // A duplicate key throws from Dictionary.Add.
                _Importers.Add(key, importer);
            }

            return this;
        }

        /// <summary>
        /// Register a collection of importers keyed by a TKey
        /// </summary>
        /// <param name="importers"></param>
        /// <returns></returns>
        public PartialImporterSwitch<TKey> RegisterAll(IEnumerable<KeyValuePair<TKey, IPartialImporter>> importers)
        {
            if (importers != null)
            {
                foreach (var item in importers)
                {
                    this.RegisterImporter(item.Key, item.Value);
                }
            }

            return this;
        }

        /// <summary>
        /// Register a collection of importers keyed by a TKey
        /// </summary>
        /// <param name="getKeys"></param>
        /// <param name="getImporter"></param>
        /// <returns></returns>
        public PartialImporterSwitch<TKey> RegisterAll(Func<IEnumerable<TKey>> getKeys, Func<TKey, IPartialImporter> getImporter)
        {
            if (getKeys != null && getImporter != null)
            {
                // A null key sequence is treated as empty.
                foreach (var key in getKeys() ?? Enumerable.Empty<TKey>())
                {
                    this.RegisterImporter(key, getImporter(key));
                }
            }

            return this;
        }

        /// <summary>
        /// Register the default importer that is used when a matching key is not found
        /// </summary>
        /// <param name="importer"></param>
        /// <returns></returns>
        public PartialImporterSwitch<TKey> RegisterDefaultImporter(IPartialImporter importer)
        {
            // Only one default may be set; a second call throws even if the first was null-free
            // and equal.
            if (_DefaultImporter != null)
            {
                throw new InvalidOperationException();
            }

            ConversionCore.TraceVerboseMessage($"PartialImporterSwitch '{Name}' registering default");

            _DefaultImporter = importer;
            return this;
        }

        /// <summary>
        /// Register a default action to take when the key cannot be resolved to an importer
        /// </summary>
        /// <param name="defaultAction"></param>
        /// <returns></returns>
        public PartialImporterSwitch<TKey> RegisterDefaultAction(Action<IFileProviderEx> defaultAction)
        {
            ConversionCore.TraceVerboseMessage($"PartialImporterSwitch '{Name}' registering default action");

            _DefaultAction = defaultAction;
            return this;
        }

        /// <summary>
        /// see<see cref="IPartialImporter.Name"/>
        /// </summary>
        public string Name { get; private set; }

        protected Func<IFileProviderEx, TKey> GetKey { get; private set; }

        /// <summary>
        /// see<see cref="IPartialImporter.Import"/>
        /// </summary>
        public IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
        {
            if (provider == null || context == null)
            {
                throw new ArgumentNullException();
            }

            IEnumerable<IStructureData> data = null;
            var importer = _GetImporter(provider);
            if (importer != null)
            {
                data = importer.Import(provider, context);
            }
            else
            {
                // The default action runs only when no importer resolves; the exception below
                // still follows.
                _DefaultAction?.Invoke(provider);
            }

            // An importer returning null data is passed through; only an unresolved importer is an
            // error here.
            if (importer == null)
            {
                throw new ConversionException(ConversionErrorCode.PartialImporterNotSupported);
            }

            return data;
        }

        /// <summary>
        /// see<see cref="IPartialImporter.IsSupported"/>
        /// </summary>
        public bool IsSupported(IFileProviderEx provider)
        {
            // A null provider throws here, unlike the concat and null importers.
            return (Name == provider.SourceIdentifier) && (_GetImporter(provider) != null);
        }

        protected IPartialImporter _GetImporter(IFileProviderEx provider)
        {
            IPartialImporter result = null;

            var key = GetKey(provider);
            try
            {
                // A keyed importer that rejects the provider falls back to the default.
                if (!_Importers.TryGetValue(key, out result) || !result.IsSupported(provider))
                {
                    ConversionCore.TraceVerboseMessage($"PartialImporterSwitch '{Name}' failed to match key='{key}'");
                    result = _DefaultImporter;
                }
            }
            catch (ArgumentNullException)
            {
                // a null key cannot be looked up, so fall back to the default
                result = _DefaultImporter;
            }

            return result;
        }
    }
}
