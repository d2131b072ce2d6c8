using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Index entry for a page: its identifiers and its layout in each language.
    /// </summary>
    public interface IPageIndex {
        /// <summary>
        /// Gets the identifiers.
        /// </summary>
        /// <value>The identifiers.</value>
        IEnumerable<IdentifierNode> Identifiers { get; }

        /// <summary>
        /// Gets the layouts.
        /// </summary>
        /// <value>The layouts.</value>
        IDictionary<LanguageEnum, ILayoutSection> Layouts { get; }

        /// <summary>
        /// Gets the quebec varies flag to indicate if the view should load quebec in place of CRA
        /// </summary>
        /// <value>The quebec varies flag.</value>
        bool QuebecVaries { get; }
    }
}
