namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// An import factory whose importer reads an outside file as a whole filing.
    /// </summary>
    public interface IExternalImportFactory : IImportFactory<IExternalImporter>
    {
    }
}
