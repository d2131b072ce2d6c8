using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions
{
    /// <summary>
    /// An importer that does nothing and returns an empty result
    /// </summary>
    public class PartialImporterNull : IPartialImporter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PartialImporterNull"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public PartialImporterNull(string name)
        {
            // An empty name would never match a provider, so it is rejected up front.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException();
            }

            Name = name;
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
            // Even this empty importer refuses providers whose identifier differs from its name.
            if (!IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.PartialImporterNotSupported);
            }

            return Enumerable.Empty<IStructureData>();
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
            // Support depends only on the identifier matching this name.
            return provider != null && provider.SourceIdentifier == Name;
        }
    }
}
