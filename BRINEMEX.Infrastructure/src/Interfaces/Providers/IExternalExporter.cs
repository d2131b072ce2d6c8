namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// An interface for 3rd party exporters
    /// </summary>
    public interface IExternalExporter
    {
        string Name { get; }
        /// <summary>
        /// Converts one filing into files, using the given conversion context.
        /// </summary>
        IFileProviderEx Export(IFilingData filing, IConversionContext context);
    }
}
