/*
 * Named roll-forward step: IsSupported tests a source provider, and RollForward builds its filing
 * data for toYear.
 */
namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface ICarryForwardProvider
    {
        string Name { get; }
        bool IsSupported(IFileProviderEx provider);
        IFilingData RollForward(IFileProviderEx provider, IImportContext context, short toYear);
    }
}
