/*
 * Named importer: IsSupported tests a source IFileProviderEx and Import turns it into filing data.
 * IExternalImporterEx adds ImportMultiple, which returns several filings.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface IExternalImporter
    {
        string Name { get; }

        bool IsSupported(IFileProviderEx provider);

        IFilingData Import(IFileProviderEx provider, IImportContext context);

        bool CanImportMultiple { get; }
    }

    public interface IExternalImporterEx : IExternalImporter
    {
        IEnumerable<IFilingData> ImportMultiple(IFileProviderEx provider, IImportContext context);
    }
}
