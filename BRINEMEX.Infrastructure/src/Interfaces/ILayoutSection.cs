using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Layout section.
    /// </summary>
    public interface ILayoutSection : ILayoutArea {
        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The layouts.</value>
        IEnumerable<ILayoutArea> Layouts { get; }

        /// <summary>
        /// Gets the expand.
        /// The path of the Keyword that should have certain state for this view to be visible
        /// </summary>
        /// <value>The expand.</value>
        IdentifierPath ExpandOn { get; }
    }
}
