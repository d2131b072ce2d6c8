using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents an evaluation document builder.
    /// </summary>
    /// <remarks>
    /// Has a fully fluent interface.
    /// </remarks>
    public interface IDDMDocumentBuilder
    {
        /// <summary>
        /// Adds a collection of pre-loaded applicants and calls their data loader.
        /// </summary>
        /// <param name="applicants">A collection of applicants</param>
        /// <param name="dataLoader">A function returning the complete data collection for a given applicant.</param>
        /// <returns>The document builder as a fluent interface.</returns>
        IDDMDocumentBuilder AddApplicants(IEnumerable<IApplicant> applicants, Func<IApplicant, IEnumerable<IStructureItem>> dataLoader);

        /// <summary>
        /// Set a data selector for this cursor
        /// </summary>
        /// <param name="dataSelector"></param>
        /// <returns>The document builder as a fluent interface.</returns>
        IDDMDocumentBuilder SetDataSelector(Func<IStructureItem, bool> dataSelector);

        /// <summary>
        /// Builds a document.
        /// </summary>
        /// <returns>An instance of #IDDMDocument</returns>
        IDDMDocument BuildDocument();
    }
}
