using System.Collections.Generic;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents a DDM evaluation environment.
    /// </summary>
    public interface IDDMDocument : IXPathNavigable
    {
        /// <summary>
        /// All applicants belonging to this DDM document
        /// </summary>
        IEnumerable<IApplicant> Applicants { get; }

        /// <summary>
        /// Gets the data corresponding to this applicant.
        /// (May be limited by cursor selector or not complete)
        /// </summary>
        /// <param name="applicantID">Applicant identifier</param>
        /// <returns>Data collection</returns>
        IEnumerable<IStructureItem> GetDataForApplicant(short applicantID);

        /// <summary>
        /// Gets all structure items that are children of this item.
        /// </summary>
        /// <param name="item">Parent item.</param>
        /// <returns>A collection of structure items.</returns>
        IEnumerable<IStructureItem> GetChildren(IStructureItem item);

        /// <summary>
        /// [SLOW OPERATION] Returns all value items that are children of this item.
        /// </summary>
        /// <param name="item">Parent item.</param>
        /// <returns>A collection of values items.</returns>
        IEnumerable<IValueItem> GetValues(IStructureItem item);
    }
}
