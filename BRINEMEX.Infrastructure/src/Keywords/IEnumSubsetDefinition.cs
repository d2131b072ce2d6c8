using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines the valid options for subset entries
    /// </summary>
    public interface IEnumSubsetDefinition
    {
        /// <summary>
        /// Identifies the parent enum set this subset is for
        /// </summary>
        IEnumSetDefinition EnumSet { get; }

        /// <summary>
        /// Identifies the subset this element belongs to
        /// </summary>
        char SubSetID { get; }

        /// <summary>
        /// Identies the valid options for this subset
        /// </summary>
        IEnumerable<IEnumOptionDefinition> Options { get; }
    }
}
