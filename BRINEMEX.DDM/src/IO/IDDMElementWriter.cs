namespace BRINEMEX.DDM.IO
{
    /// <summary>
    /// Interface for writers that writes IDDM files from an IDDMObjectModel.
    /// </summary>
    public interface IDDMElementWriter
    {
        /// <summary>
        /// Returns whether the element was written.
        /// </summary>
        bool Write(BRINEMEX.Infrastructure.DDM.IDDMElement element);
    }
}
