/*
 * A mutable structure node that owns its child list, table-of-contents links and notes, while its
 * values, expressions and rules are fixed when it is built. Values can be looked up by byte ID,
 * value type, input type or an Identifier, and the Identifier lookup parses its value part into
 * one of the other keys. FilterSelf decides whether the node survives a relevance pass. It first
 * needs the node to be non-template, not removed, marked relevant and accepted by its relevance,
 * and then needs a value holding an object or a child that passes the same test. CleanUp empties
 * the links and children but keeps the notes.
 */
namespace BRINEMEX.Factory.Objects {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    [DebuggerDisplay("{GetDebuggerDisplay(),nq}")]
    internal class StructureLive : IStructureLive {
        #region Constructors

        /// <summary>
        /// Every argument is optional. Null collections become empty sequences and a null relevance
        /// becomes EmptyRLC.Instance, so the getters never return null for them. Children are
        /// copied into the owned list, while values, expressions and rules keep the reference that
        /// was passed. A new node starts visible, not removed and not relevant, so FilterSelf
        /// rejects it until IsRelevant is set to true.
        /// </summary>
        public StructureLive(
            Identifier _id = null,
            short? _maxOccurs = null,
            IRelevance _relevance = null,
            IEnumerable<IValueLive> _values = null,
            IEnumerable<IExpression> _expressions = null,
            IEnumerable<IValidationProperty> _rules = null,
            IEnumerable<IStructureItem> _children = null) {
            this.id = _id;
            this.Template = false;
            this.MaxOccurs = _maxOccurs;
            this.IsRemoved = false;
            this.IsVisible = true;
            this.IsRelevant = false;
            
            this.relevance = _relevance ?? EmptyRLC.Instance;
            this.values = _values ?? Enumerable.Empty<IValueLive>();
            this.expressions = _expressions ?? Enumerable.Empty<IExpression>();
            this.rules = _rules ?? Enumerable.Empty<IValidationProperty>();
            if (_children != null) this.children.AddRange(_children);
        }
        #endregion
        #region IStructureLive Members

        public bool Static => false;

        public Identifier ID => this.id;

        public IRelevance Relevance => this.relevance;

        public string Page { get; set; }

        public bool Template { get; set; }

        public bool IsRelevant { get; set; }

        public short? MaxOccurs { get; set; }

        public IEnumerable<IStructureItem> Children => this.children;

        public IEnumerable<IValueItem> Values => this.values;

        public IEnumerable<IExpression> Expressions => this.expressions;

        public IEnumerable<IValidationProperty> Rules => this.rules;

        public bool IsVisible { get; set; }

        public bool IsRemoved { get; set; }

        public IStructureHelper Link { get; set; }

        public IEnumerable<ITocHelper> TocLinks => this.tocLinks;

        public IEnumerable<IStructureNote> Notes => this.notes;

        /// <summary>
        /// Membership is checked with Contains, so a link already held is not added again and the
        /// call returns false; each link is held at most once.
        /// </summary>
        public bool AddTocLink(ITocHelper tocLink) {
            if (this.tocLinks.Contains(tocLink)) return false;
            this.tocLinks.Add(tocLink);
            return true;
        }

        /// <summary>
        /// Returns false when the link is not held; otherwise removes it and returns true.
        /// </summary>
        public bool RemoveTocLink(ITocHelper tocLink) {
            if (!this.tocLinks.Contains(tocLink)) return false;
            this.tocLinks.Remove(tocLink);
            return true;
        }

        /// <summary>
        /// Unlike AddTocLink there is no duplicate check, so the same item can be added twice, and
        /// RemoveChild then takes out only its first occurrence.
        /// </summary>
        public void AddChild(IStructureItem item) {
            this.children.Add(item);
        }

        public void RemoveChild(IStructureItem item) {
            this.children.Remove(item);
        }

        public void AddNote(IStructureNote note) {
            this.notes.Add(note);
        }

        public void RemoveNote(IStructureNote note) {
            this.notes.Remove(note);
        }

        #endregion
        #region IValueProvider Members

        /// <summary>
        /// Returns the first value whose ID equals field, or null when none matches or the match is
        /// not an IValueLive.
        /// </summary>
        public IValueLive GetVal(byte field) => this.Values.FirstOrDefault(q => q.ID == field) as IValueLive;

        /// <summary>
        /// Dispatches on the runtime type of param to the typed overloads; anything else gives
        /// null, including null itself. For example, an int 3 is not a byte, so it returns null
        /// rather than value 3.
        /// </summary>
        public IValueLive GetValBy(dynamic param) {
            if (param is byte) return this.GetVal((byte)param);
            if (param is ValType) return this.GetValBy((ValType)param);
            if (param is InputType) return this.GetValBy((InputType)param);
            if (param is Identifier) return this.GetValBy((Identifier)param);

            return null;
        }

        public IValueLive GetValBy(ValType type) => this.values.FirstOrDefault(q => q.Type == type) as IValueLive;

        public IValueLive GetValBy(InputType input) => this.values.FirstOrDefault(q => q.Input == input) as IValueLive;

        /// <summary>
        /// An Identifier with an instance number uses it, cast to byte, as the field ID. Otherwise
        /// its value part is tried in order as a byte, then as a ValType name, then as an InputType
        /// name, with the enum names matched case-insensitively. "5" is resolved as field 5 before
        /// the enum parses run. "300" fails the byte parse, but Enum.TryParse accepts numeric text,
        /// so it is looked up as ValType value 300.
        /// </summary>
        public IValueLive GetValBy(Identifier id) {
            if (id.Instance.HasValue) return this.GetVal((byte)id.Instance.Value);

            var val = id.PrintVal(PartKey.Value);
            if (val != null) {
                byte valByte;
                if (byte.TryParse(val, out valByte)) return this.GetValBy(valByte);

                ValType valType;
                if (Enum.TryParse(val, true, out valType)) return this.GetValBy(valType);

                InputType valInput;
                if (Enum.TryParse(val, true, out valInput)) return this.GetValBy(valInput);
            }

            return null;
        }

        #endregion
        #region IRelevanceFilter Members

        /// <summary>
        /// The cheap flag checks run before the relevance check. A relevant node with no value
        /// object and no passing child returns false, and the test recurses through each child's
        /// FilterSelf.
        /// </summary>
        public bool FilterSelf(IRelevanceContext context) {
            if (this.Template || this.IsRemoved || !this.IsRelevant) return false;
            if (!this.Relevance.CheckContext(context)) return false;

            if (this.Values.Any(q => q.Object != null)) return true;
            return this.FilteredChildren(context).Any();
        }

        /// <summary>
        /// Lazily evaluated, so each enumeration calls FilterSelf on the children again against the
        /// given context.
        /// </summary>
        public IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context) => this.Children.Where(q => q.FilterSelf(context));

        #endregion
        #region Debug

        private string GetDebuggerDisplay() {
            return this.ID.Print();
        }

        #endregion
        #region ICleanUp Members

        public void CleanUp() {
            this.tocLinks.Clear();
            this.children.Clear();
        }

        #endregion
        #region Fields
        private readonly Identifier id;
        private readonly IRelevance relevance;
        private readonly IEnumerable<IValueItem> values;
        private readonly IEnumerable<IExpression> expressions;
        private readonly IEnumerable<IValidationProperty> rules;
        /// <summary>
        /// These three lists are the only collections this class changes after construction.
        /// </summary>
        private readonly List<IStructureItem> children = new List<IStructureItem>();
        private readonly List<ITocHelper> tocLinks = new List<ITocHelper>();
        private readonly List<IStructureNote> notes = new List<IStructureNote>();
        #endregion
    }
}
