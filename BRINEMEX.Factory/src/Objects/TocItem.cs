/*
 * Read-only template entry for a table of contents, holding an ID, type, index, optional
 * MaxOccurs, nested child items and expressions. Every field is readonly and set once by the
 * constructor, and nothing here changes them later.
 */
namespace BRINEMEX.Factory.Objects {
    using System.Collections.Generic;
    using System.Linq;

    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    class TocItem : ITocItem {
        #region Constructors

        public TocItem(Identifier id, TocType type, short index, short? maxOccurs, IEnumerable<ITocItem> children,
            IEnumerable<IExpression> expressions, string page = null, string label = null, string tooltip = null) {
            this.id = id;
            this.type = type;
            this.index = index;
            this.maxOccurs = maxOccurs;
            // Null children or expressions become empty sequences, so these getters never return
            // null; page, label and tooltip may stay null.
            this.children = children ?? Enumerable.Empty<ITocItem>();
            this.expressions = expressions ?? Enumerable.Empty<IExpression>();
            this.page = page;
            this.label = label;
            this.tooltip = tooltip;
        }
        #endregion

        #region ITocItem Members

        public Identifier ID => this.id;

        public TocType Type => this.type;

        public IEnumerable<ITocItem> Children => this.children;

        public IEnumerable<IExpression> Expressions => this.expressions;

        /// <summary>
        /// Always true, unlike TocLive, where Template can be set and starts false.
        /// </summary>
        public bool Template => true;

        public short Index => this.index;

        public short? MaxOccurs => this.maxOccurs;

        #endregion

        #region Fields

        private readonly Identifier id;
        private readonly TocType type;
        private readonly IEnumerable<ITocItem> children;
        private readonly IEnumerable<IExpression> expressions;
        private readonly short index;
        private readonly short? maxOccurs;
        private readonly string page;
        private readonly string label;
        private readonly string tooltip;
        #endregion
    }
}
