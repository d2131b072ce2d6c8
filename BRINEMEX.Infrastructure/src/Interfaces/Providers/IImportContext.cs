using System.Collections.Generic;
using System.Text;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// Clonable, so each importer can work on its own copy without changing the caller's settings.
    /// </summary>
    public interface IImportContext : ICloneable_<IImportContext>
    {
        TaxTypeEnum TaxType { get; set; }

        short TaxYear { get; set; }

        System.Guid UserID { get; set; }

        /// <summary>
        /// Specifies the file format version used by import providers.
        /// The property is used by import providers to locate a supported file version (if any).
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Specifies the current encoding of underlying text data to be imported
        /// </summary>
        Encoding StreamEncoding { get; set; }

        /// <summary>
        /// Specifies the next available instance of the structural unit contained in this context.
        /// </summary>
        int NextAvailableInstance { get; set; }

        /// <summary>
        /// Free-form values shared across the import, and read-only as a reference so callers
        /// always work on the same dictionary.
        /// </summary>
        IDictionary<string, object> GlobalValues { get; }
    }
}
