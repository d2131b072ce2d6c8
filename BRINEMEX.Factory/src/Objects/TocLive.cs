/*
 * Mutable table-of-contents node whose children are kept in a list sorted by Index. A new node is
 * relevant, visible and enabled, and is not a template. CleanUp resets the ID, link, page, value,
 * label and tooltip to null and empties the children. Type, Index, MaxOccurs, the flags and the
 * expressions are kept.
 */
namespace BRINEMEX.Factory.Objects {
    using System.Collections.Generic;
    using System.Linq;

    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    class TocLive : ITocLive {
        #region Constructors

        /// <summary>
        /// All arguments are optional. Index defaults to 0, type defaults to its enum default, and
        /// null expressions become an empty sequence.
        /// </summary>
        public TocLive(Identifier id = null, TocType type = default(TocType), short index = 0, short? maxOccurs = null, string page = null, IEnumerable<IExpression> expressions = null) {
            this.id = id;            this.type = type;
            this.Template = false;            this.Index = index;            this.MaxOccurs = maxOccurs;            this.Page = page;
            this.Label = null;            this.Tooltip = null;            this.Value = null;            this.IsRelevant = true;            this.IsVisible = true;            this.IsEnabled = true;
            this.expressions = expressions ?? Enumerable.Empty<IExpression>();
        }
        #endregion

        #region ITocItem Members

        public Identifier ID { get { return this.id; } set { this.id = value; } }

        public TocType Type { get { return this.type; } set { this.type = value; } }

        public IEnumerable<ITocItem> Children => this.children;

        public IEnumerable<IExpression> Expressions => this.expressions;

        public bool Template { get; set; }

        public short Index { get; set; }
        public short? MaxOccurs { get; set; }

        #endregion
        #region ITocLive Members


        public ITocHelper Link { get; set; }
        public string Page { get; set; }
        public string Value { get; set; }
        public bool IsRelevant { get; set; }
        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public string Label { get; set; }
        public string Tooltip { get; set; }

        #endregion
        #region Children

        /// <summary>
        /// Walks the children until it meets one with a greater Index and inserts there, so
        /// ascending order holds and an equal Index goes after the existing ones. Adding Index 3 to
        /// [1,3,3,5] stops at the 5 with position 3, which gives [1,3,3,new 3,5]. The order holds
        /// only because children are added through this method.
        /// </summary>
        public void AddChild(ITocItem item) {
            short index = 0;
            foreach (var child in this.children) {
                if (child.Index > item.Index) break;
                index++;
            }

            this.children.Insert(index, item);
        }

        /// <summary>
        /// Removes the first child whose ID IDT.Compare matches with id; if there is no match,
        /// nothing changes.
        /// </summary>
        public void RemoveChild(Identifier id) {
            var child = this.Children.FirstOrDefault(q => IDT.Compare(q.ID, id));
            if (child != null) {
                this.children.Remove(child);
            }
        }

        #endregion
        #region ICleanUp Members
        /// <summary>
        /// After this call ID reads null, so lookups that match on ID no longer find this node.
        /// </summary>
        public void CleanUp() {
            this.ID = null;
            this.Link = null;
            this.Page = null;
            this.Value = null;
            this.Label = null;
            this.Tooltip = null;
            this.children.Clear();
        }

        #endregion

        #region Fields

        private readonly List<ITocItem> children = new List<ITocItem>();
        private readonly IEnumerable<IExpression> expressions;

        private Identifier id;
        private TocType type;
        #endregion
    }
}
