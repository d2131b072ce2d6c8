using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Mutable counterpart used while a page index is built; layouts are added one language at a
    /// time through AddLayout.
    /// </summary>
    public interface IPageIndexBuilder {
        IStructureLive Data { get; }

        ITocLive Toc { get; }

        IdentifierPath Append { get; set; }

        /// <summary>
        /// Null means no jurisdiction restricts the page.
        /// </summary>
        TaxJurisdiction? Relevance { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the page varies on quebec or not
        /// </summary>
        /// <value><c>true</c> if the page varies on quebec; otherwise, <c>false</c>.</value>
        bool QuebecVaries { get; set; }

        /// <summary>
        /// Settable so the identifiers can be assigned once collected.
        /// </summary>
        IEnumerable<IdentifierNode> Identifiers { get; set; }

        IDictionary<LanguageEnum, ILayoutSection> Layouts { get; }

        void AddLayout(LanguageEnum lang, ILayoutSection layout);
    }
}
