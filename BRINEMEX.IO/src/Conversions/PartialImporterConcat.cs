using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities;

namespace BRINEMEX.IO.Conversions
{
    /// <summary>
    /// Joins several IPartialImporter together into a collection of items
    /// </summary>
    public class PartialImporterConcat : IPartialImporter
    {
        /// <summary>
        /// Order of registration is the order importers run and results are appended.
        /// </summary>
        private List<IPartialImporter> Importers { get; } = new List<IPartialImporter>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PartialImporterConcat"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <exception cref="ArgumentNullException"></exception>
        private PartialImporterConcat(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException();
            }

            Name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartialImporterConcat"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="args">The args used with the ServiceLocator to retrieve the importers</param>
        /// <exception cref="ArgumentNullException"></exception>
        public PartialImporterConcat(string name, params string[] args)
           : this(name, args.Select(x => _GetImporter(x)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartialImporterConcat"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="importers">The importers.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public PartialImporterConcat(string name, params IPartialImporter[] importers)
           : this(name, importers.AsEnumerable())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartialImporterConcat"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="importers">The importers.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public PartialImporterConcat(string name, IEnumerable<IPartialImporter> importers)
           : this(name)
        {
            // Null importers are skipped, so the list can end up empty.
            Importers.AddRange(importers.Where(x => x != null));
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Imports the structure data
        /// </summary>
        public IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
        {
            var data = new List<IStructureData>();
            foreach (var importer in this.Importers)
            {
                // Importers that reject the provider are skipped; results of the rest are
                // concatenated in order.
                if (importer.IsSupported(provider))
                {
                    data.AddRange(importer.Import(provider, context));
                }
            }
            return data;
        }

        /// <summary>
        /// Determines whether this supports the specified provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <returns>
        ///   <c>true</c> if the specified provider is supported; otherwise, <c>false</c>.
        /// </returns>
        public bool IsSupported(IFileProviderEx provider)
        {
            // With no supported child importer the concat reports unsupported even when the name
            // matches.
            return provider?.SourceIdentifier == Name && Importers.Any(x => x.IsSupported(provider));
        }

        /// <summary>
        /// Uses the Service Locator to retrieve an implementation of IPartialImporter.  Has to suppress exceptions in case the
        /// service does not exist as there is no TryGet Service.
        /// </summary>
        /// <param name="arg">The service name.</param>
        /// <returns></returns>
        private static IPartialImporter _GetImporter(string arg)
        {
            // Lookup failures of any kind yield null instead of an exception.
            IPartialImporter importer = null;
            try
            {
                importer = ServiceLocator.Current.GetInstance<IPartialImporter>(arg);
            }
            catch (Exception) { }

            return importer;
        }
    }
}
