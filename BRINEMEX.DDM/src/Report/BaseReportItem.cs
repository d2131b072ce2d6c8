/*
 * Gives report entries a common base in which the structure-item members are mostly no-ops or
 * fixed empty results. Values are kept in a private list filled through AddValue. The
 * displayable-diagnostic properties have protected setters that subclasses fill in their
 * constructors. A new item starts as a non-template, relevant, visible, non-removed node with no
 * occurrence limit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;
using Enums = BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.Report
{
    abstract class BaseReportItem : IReportItem
    {
        #region Impl. IStructure
        [DebuggerDisplay("{BRINEMEX.Utilities.Tools.IDT.Print(_ID)}")]
        protected readonly Identifier _ID;
        #region Static
        public bool Static { get { return true; } }
        #endregion
        /// <summary>
        /// Backs Values. Entries arrive only through AddValue, which skips null, so the list never
        /// holds a null entry.
        /// </summary>
        readonly IList<IValueItem> _Values = new List<IValueItem>();

        private BaseReportItem()
        {
            Template = false;
            MaxOccurs = null;
            IsRelevant = true;
            IsVisible = true;
            IsRemoved = false;
        }
        /// <summary>
        /// Each subclass passes its identifier here, and the private constructor runs first to set
        /// the default flags.
        /// </summary>
        protected BaseReportItem(Identifier id):this()
        {
            _ID = id;
        }

        public Identifier ID { get { return _ID; } }
        public virtual IEnumerable<IStructureItem> Children { get { yield break; } }

        public IEnumerable<IValueItem> Values { get { return _Values; } }
        public virtual IEnumerable<IExpression> Expressions { get { yield break; } }
        public IEnumerable<IValidationProperty> Rules { get { yield break; } }

        public bool Template { get; set; }
        public short? MaxOccurs { get; set; }

        public bool IsRelevant { get; set; }
        public bool IsVisible { get; set; }
        public bool IsRemoved { get; set; }

        public string Page { get; set; }
        public IStructureHelper Link { get; set; }

        public virtual IEnumerable<ITocHelper> TocLinks { get { return Enumerable.Empty<ITocHelper>(); } }
        public virtual IEnumerable<IStructureNote> Notes { get { yield break; } }

        /// <summary>
        /// Table-of-contents links are not stored: both add and remove report success without
        /// changing anything.
        /// </summary>
        public virtual bool AddTocLink(ITocHelper tocLink)
        {
            return true;
        }

        public virtual void AddChild(IStructureItem item)
        {
        }

        public virtual void RemoveChild(IStructureItem item)
        {
        }

        public virtual void AddNote(IStructureNote note)
        {
        }

        public virtual void RemoveNote(IStructureNote note)
        {
        }

        public virtual void AddValue(IValueItem item)
        {
            if (item != null)
                _Values.Add(item);
        }

        /// <summary>
        /// Both lookups return null unless a subclass overrides them, since the base item keeps no
        /// live values.
        /// </summary>
        public virtual IValueLive GetVal(byte field)
        {
            return null;
        }

        public virtual IValueLive GetValBy(object any)
        {
            return null;
        }

        public virtual bool RemoveTocLink(ITocHelper tocLink)
        {
            return true;
        }

        public virtual void CleanUp()
        {
        }
        #endregion

        #region Impl. IStructureLive
        #region Static
        public IRelevance Relevance { get { return EmptyRLC.Instance; } }
        #endregion

        /// <summary>
        /// An item never filters itself out and exposes no filtered children, whatever the context.
        /// </summary>
        public bool FilterSelf(IRelevanceContext context) { return false; }

        public IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context) { yield break; }
        #endregion

        #region Impl. IDisplayableDiagnostic
        public int ApplicantID { get; protected set; }
        public Enums.TaxJurisdiction? Jurisdiction { get; protected set; }

        public DiagnosticType Type { get; protected set; }
        public string DescriptorID { get; protected set; }
        /// <summary>
        /// Falls back to an empty sequence while _DescriptorTags is unset, so callers need not
        /// check for null.
        /// </summary>
        public IEnumerable<string> DescriptorTags { get { return this._DescriptorTags ?? Enumerable.Empty<string>(); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected string[] _DescriptorTags;

        public string Title { get; protected set; }
        public string Summary { get; protected set; }
        public string Details { get; protected set; }

        public ILocation Location { get; protected set; }

        #endregion
    }
}
