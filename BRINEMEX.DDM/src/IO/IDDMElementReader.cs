namespace BRINEMEX.DDM.IO
{
    /// <summary>
    /// Interface for readers that convert an IDDM file into an IDDMObjectModel.
    /// </summary>
    public interface IDDMElementReader
    {
        /// <summary>
        /// Returns the root element of the definition read from the file.
        /// </summary>
        BRINEMEX.Infrastructure.DDM.IDDMElement Read();
    }
}
