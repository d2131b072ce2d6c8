/*
 * Builds an ILibraryStore from the given factory context.
 */
namespace BRINEMEX.Infrastructure.Interfaces.Library
{
    public interface ILibraryStoreFactory
    {
        ILibraryStore BuildLibrary(IFactoryContext context);
    }
}
