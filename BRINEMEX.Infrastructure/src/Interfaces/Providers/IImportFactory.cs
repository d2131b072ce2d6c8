/*
 * Named factory that supplies an importer of type TImport and an IFileProviderEx prototype.
 */
namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface IImportFactory<TImport>
    {
        string Name { get; }
        IFileProviderEx GetFileProviderPrototype();
        TImport GetImporter();
    }
}
