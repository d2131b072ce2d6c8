/*
 * Presents another IStructureItem as a live structure that is always a template. ID, relevance,
 * children, values, expressions, rules and MaxOccurs are read from the source on each access, so
 * they follow any change to it. Template always returns true and IsRelevant always false, and
 * their setters, like MaxOccurs, discard what is assigned. The only state it owns is its
 * table-of-contents links plus Page and the visibility and removal flags. Child and note edits
 * throw NotSupportedException. Relevance filtering always rejects it, so it never appears among a
 * StructureLive's filtered children.
 */
namespace BRINEMEX.Factory.Objects {
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    [DebuggerDisplay("{GetDebuggerDisplay(),nq}")]
    internal class StructureWrapper : IStructureLive {
        #region Constructors

        public StructureWrapper(IStructureItem source) {
            this.source = source;
        }

        #endregion
        #region IStructureLive Members

        public bool Static => false;

        public IEnumerable<ITocHelper> TocLinks => this.tocLinks;

        /// <summary>
        /// Always empty, to match AddNote and RemoveNote throwing.
        /// </summary>
        public IEnumerable<IStructureNote> Notes => Enumerable.Empty<IStructureNote>();

        public Identifier ID => this.source.ID;

        public IRelevance Relevance => this.source.Relevance;

        /// <summary>
        /// Assigning false is silently ignored, so callers still read true afterward.
        /// </summary>
        public bool Template {
            get { return true; }
            set {}
        }

        public bool IsRelevant {
            get { return false; }
            set {}
        }

        /// <summary>
        /// Changes to MaxOccurs must be made on the source; assignments here are lost.
        /// </summary>
        public short? MaxOccurs {
            get { return this.source.MaxOccurs; }
            set {}
        }

        public IEnumerable<IStructureItem> Children => this.source.Children;

        public IEnumerable<IValueItem> Values => this.source.Values;

        public IEnumerable<IExpression> Expressions => this.source.Expressions;

        public IEnumerable<IValidationProperty> Rules => this.source.Rules;

        public string Page { get; set; }

        /// <summary>
        /// IsVisible is not set in the constructor, so it starts false, unlike StructureLive, which
        /// starts visible.
        /// </summary>
        public bool IsVisible { get; set; }

        public bool IsRemoved { get; set; }

        public bool AddTocLink(ITocHelper tocLink) {
            if (this.tocLinks.Contains(tocLink)) return false;
            this.tocLinks.Add(tocLink);
            return true;
        }

        public bool RemoveTocLink(ITocHelper tocLink) {
            if (!this.tocLinks.Contains(tocLink)) return false;
            this.tocLinks.Remove(tocLink);
            return true;
        }

        /// <summary>
        /// The children come from the source, so they cannot be edited through this wrapper.
        /// </summary>
        public void AddChild(IStructureItem item) {
            throw new System.NotSupportedException();
        }

        public void RemoveChild(IStructureItem item) {
            throw new System.NotSupportedException();
        }

        public void AddNote(IStructureNote note) {
            throw new System.NotSupportedException();
        }

        public void RemoveNote(IStructureNote note) {
            throw new System.NotSupportedException();
        }

        #endregion
        #region IValueProvider Members

        /// <summary>
        /// These lookups mirror StructureLive's, but they run over the source's current values.
        /// </summary>
        public IValueLive GetVal(byte field) => this.Values.FirstOrDefault(q => q.ID == field) as IValueLive;

        public IValueLive GetValBy(dynamic param) {
            if (param is byte) return this.GetVal((byte)param);
            if (param is ValType) return this.GetValBy((ValType)param);
            if (param is InputType) return this.GetValBy((InputType)param);
            if (param is Identifier) return this.GetValBy((Identifier)param);

            return null;
        }

        public IValueLive GetValBy(ValType type) => this.Values.FirstOrDefault(q => q.Type == type) as IValueLive;

        public IValueLive GetValBy(InputType input) => this.Values.FirstOrDefault(q => q.Input == input) as IValueLive;

        public IValueLive GetValBy(Identifier id) {
            if (id.Instance.HasValue) return this.GetVal((byte)id.Instance.Value);

            var val = id.PrintVal(PartKey.Value);
            if (val != null) {
                byte valByte;
                if (byte.TryParse(val, out valByte)) return this.GetValBy(valByte);

                ValType valType;
                if (System.Enum.TryParse(val, true, out valType)) return this.GetValBy(valType);

                InputType valInput;
                if (System.Enum.TryParse(val, true, out valInput)) return this.GetValBy(valInput);
            }

            return null;
        }

        public IStructureHelper Link { get; set; }

        #endregion
        #region IRelevanceFilter Members

        /// <summary>
        /// Returns false for any context, in line with Template always being true.
        /// </summary>
        public bool FilterSelf(IRelevanceContext context) {
            return false;
        }

        public IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context) => Enumerable.Empty<IStructureItem>();

        #endregion
        #region Debug

        private string GetDebuggerDisplay() {
            return this.ID.Print();
        }

        #endregion
        #region ICleanup Members

        /// <summary>
        /// Clears only the wrapper's own links; the source is left untouched.
        /// </summary>
        public void CleanUp() {
            this.tocLinks.Clear();
        }

        #endregion
        #region Fields
        private readonly IStructureItem source;
        private readonly List<ITocHelper> tocLinks = new List<ITocHelper>();
        #endregion
    }
}
