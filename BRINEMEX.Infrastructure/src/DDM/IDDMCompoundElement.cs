using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents a collection of DDM elements
    /// </summary>
    public interface IDDMCompoundElement : IDDMElement
    {
        /// <summary>
        /// Gets the collection of DDM elements.
        /// </summary>
        IEnumerable<IDDMElement> Elements { get; }
    }
}
