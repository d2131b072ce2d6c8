/*
 * Named importer whose Import yields structure data items rather than a whole filing. IsSupported
 * tests the source.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface IPartialImporter
    {
        string Name { get; }

        bool IsSupported(IFileProviderEx provider);

        IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context);
    }
}
