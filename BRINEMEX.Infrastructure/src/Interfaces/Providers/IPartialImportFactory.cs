namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// An import factory whose importer merges a file into an existing filing.
    /// </summary>
    public interface IPartialImportFactory : IImportFactory<IPartialImporter>
    {
    }
}
