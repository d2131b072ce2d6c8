/*
 * Holds one table-of-contents index entry: a string ID, identifier nodes, page links, and labels
 * and tooltips keyed by language. The constructor stores each reference as passed, with no null
 * check and no copy. A null argument is therefore returned as null, and later changes to the
 * caller's collections show through the properties. The label and tooltip dictionaries are exposed
 * as IDictionary, so they can also be edited through this object.
 */
namespace BRINEMEX.Factory.Objects {
    using System.Collections.Generic;

    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>Class is responsible for keeping a Table of Content Index object.</summary>
    internal class TocIndex : ITocIndex {
        #region Constructors

        public TocIndex(
            string id,
            IEnumerable<IdentifierNode> identifiers,
            IEnumerable<IPageLink> pages,
            IDictionary<LanguageEnum, string> labels,
            IDictionary<LanguageEnum, string> tooltips) {
            this.id = id;
            this.identifiers = identifiers;
            this.pages = pages;
            this.labels = labels;
            this.tooltips = tooltips;
        }

        #endregion
        #region ITocIndex Members

        public string ID => this.id;

        public IEnumerable<IdentifierNode> Identifiers => this.identifiers;

        public IEnumerable<IPageLink> Pages => this.pages;

        public IDictionary<LanguageEnum, string> Labels => this.labels;

        public IDictionary<LanguageEnum, string> Tooltips => this.tooltips;

        #endregion
        #region Fields
        private readonly string id;
        private readonly IEnumerable<IdentifierNode> identifiers;
        private readonly IEnumerable<IPageLink> pages;
        private readonly IDictionary<LanguageEnum, string> labels;
        private readonly IDictionary<LanguageEnum, string> tooltips;
        #endregion
    }
}
