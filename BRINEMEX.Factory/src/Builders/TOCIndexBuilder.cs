/*
 * Collects the parts of one table-of-contents entry: labels and tooltips per language, a list of
 * linked pages keyed by page name, and a tree of identifier nodes. Pages and identifiers each
 * carry a relevance that records which applicant types they apply to. AssociatePage ties the two
 * together by adding every given identifier once for each applicant type that the page's relevance
 * accepts. Identifier additions go through MergeChangeRecursive. It either inserts a new node or,
 * when ShouldMerge finds a difference, rebuilds the existing node via Merged, so repeated calls
 * for different applicant types build up one top-level node per ID.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities.Tools;
using BRINEMEX.Factory.Objects;

namespace BRINEMEX.Factory.Builders
{
    public class TocIndexBuilder : ITocIndexBuilder
    {
        private readonly string id;
        public string ID => this.id;

        private IdentifierPath appendValue;

        public IdentifierPath AppendValue
        {
            get
            {
                return this.appendValue;
            }

            set
            {
                this.appendValue = value;
            }
        }

        private readonly Dictionary<LanguageEnum, string> labels = new Dictionary<LanguageEnum, string>();
        private readonly Dictionary<LanguageEnum, string> tooltips = new Dictionary<LanguageEnum, string>();

        private List<IPageLink> pages = new List<IPageLink>();
        private List<IdentifierNode> identifiers = new List<IdentifierNode>();

        /// <summary>
        /// Holds every value of ApplicantType, computed once and shared by all instances, so
        /// AssociatePage can test each type against a page's relevance.
        /// </summary>
        private static readonly ApplicantType[] _AllApplicantTypes = Enum.GetValues(typeof(ApplicantType)).Cast<ApplicantType>().ToArray();

        public TocIndexBuilder(string id)
        {
            this.id = id;
        }

        public IDictionary<LanguageEnum, string> Labels => this.labels;
        public IDictionary<LanguageEnum, string> Tooltips => this.tooltips;

        /// <summary>
        /// Returns false and keeps the existing text for a blank string or for a language that
        /// already has a label, so the first label per language wins. Writes made through Labels
        /// skip these checks.
        /// </summary>
        public bool AddLabel(LanguageEnum type, string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return false;
            if (this.labels.ContainsKey(type))
                return false;
            this.labels.Add(type, str);
            return true;
        }

        /// <summary>
        /// Applies the same first-wins rule as AddLabel, to tooltips.
        /// </summary>
        public bool AddTooltip(LanguageEnum type, string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return false;
            if (this.tooltips.ContainsKey(type))
                return false;
            this.tooltips.Add(type, str);
            return true;
        }

        public IEnumerable<IPageLink> Pages => this.pages;

        public bool AddPage(IPageLink page)
        {
            if (string.IsNullOrWhiteSpace(page.Page))
                return false;
            // Pages are unique by their Page string, so a second link with the same name is
            // refused even when its relevance differs.
            if (this.pages.FirstOrDefault(q => q.Page == page.Page) != null)
                return false;
            this.pages.Add(page);
            return true;
        }

        /// <summary>
        /// Returns true only when it adds a new page. If the name already exists, the old link is
        /// replaced by one whose relevance also includes type, and the method returns false. The
        /// replacement is placed at the end of the list.
        /// </summary>
        public bool AddPageFor(ApplicantType type, IPageLink page)
        {
            if (string.IsNullOrWhiteSpace(page.Page))
                return false;
            var present = this.pages.FirstOrDefault(q => q.Page == page.Page);
            if (present == null)
            {
                this.pages.Add(new PageLink(page.Page, RelevanceBuilder.AddApplicants(page.Relevance, new[] { type })));
                return true;
            }
            else
            {
                this.pages.Remove(present);
                this.pages.Add(new PageLink(page.Page, RelevanceBuilder.AddApplicants(present.Relevance, new[] { type })));
            }
            return false;
        }

        public bool AssociatePage(IPageLink page, IEnumerable<IdentifierNode> identifiers)
        {
            if (string.IsNullOrWhiteSpace(page.Page))
                return false;

            var present = this.pages.FirstOrDefault(q => q.Page == page.Page);
            // An existing page with the same name must have equal relevance; otherwise
            // XiglFormatException is thrown before any identifier is touched.
            if (present == null)
                this.pages.Add(page);
            else if (!RelevanceBuilder.AreEqual(page.Relevance, present.Relevance))
            {
                throw new XiglFormatException("The page to be linked relevance differs from the existing : " + page.Page);
            }
            if (identifiers != null)
            {
                // Each identifier is added once per applicant type the page accepts. For example,
                // a page relevant to two types merges every identifier twice, extending its
                // relevance by one type each time.
                foreach (var app in _AllApplicantTypes)
                {
                    if (page.Relevance.CheckApplicant(app))
                    {
                        foreach (var ident in identifiers)
                        {
                            AddIdentifierFor(app, ident);
                        }
                    }
                }
            }
            return true;
        }

        public IEnumerable<IdentifierNode> Identifiers => this.identifiers;

        public bool AddIdentifierFor(ApplicantType type, IdentifierNode id)
        {
            if (id == null)
                return false;
            MergeChangeRecursive(this.identifiers, id, type);
            return false;
        }

        /// <summary>Latest one to call for Idents is the Winner</summary>
        public void SetIdentifiers(List<IdentifierNode> value)
        {
            // Replaces the list by reference, so later AddIdentifierFor calls modify the list the
            // caller passed in.
            this.identifiers = value;
        }

        private void MergeChangeRecursive(List<IdentifierNode> list, IdentifierNode id,  ApplicantType type)
        {
            // Only the top level is searched here, and deeper differences are left to ShouldMerge
            // and Merged. A merged node is removed and then added again, which moves it to the end
            // of the list.
            var original = list.FirstOrDefault(q => IDT.Compare(q, id));
            if (original != null)
            {
                if (ShouldMerge(list, id, type))
                {
                    list.Remove(original);
                    list.Add(Merged(original, id, type));
                }
            }
            else
            {
                // An unseen ID is stored as a new node with the same children and with type added
                // to its relevance.
                list.Add(new IdentNode(id.GetID, id.GetItems, RelevanceBuilder.AddApplicants(id.GetRelevance, new[] { type }), null));
            }
        }

        /// <summary>Returns true is there is an Identifier which is equal to the parameter id, but would require the child items to be merged. OR if the Inverse is true, this causes an issue which requires try-get-again</summary>
        private bool ShouldMerge(IEnumerable<IdentifierNode> list, IdentifierNode id, ApplicantType type)
        {
            // A merge is needed when the child counts differ, when the node's relevance lacks
            // type, or when any child of id is missing from the original's children or itself
            // needs merging. A node missing from list also returns true.
            var original = list.FirstOrDefault(q => IDT.Compare(q, id));
            if (original != null)
            {
                if (original.GetItems.Count() != id.GetItems.Count())
                    return true;
                if (!(original.GetRelevance.CheckApplicant(type)))
                    return true;
                foreach (var item in id.GetItems)
                {
                    if (ShouldMerge(original.GetItems, item, type))
                        return true;
                } // no change as Id == Id and Relevance is same and no children differ
                return false;
            }
            else
                return true;
        }

        private IdentifierNode Merged(IdentifierNode original, IdentifierNode append, ApplicantType type)
        {
            // A null append, which happens when an original child has no counterpart, returns the
            // original subtree unchanged, including its relevance.
            if (append == null || !IDT.Compare(original.GetID, append.GetID))
                return original;
            var nodes = new List<IdentifierNode>();
            
            foreach (var node in original.GetItems)
            {
                nodes.Add(Merged(node, append.GetItems.FirstOrDefault(q => IDT.Compare(q.GetID, node.GetID)), type));
            }
            // Children present only in append are added as they are, without type added to their
            // relevance. For example, original A{B,C} merged with append A{C,D} gives A{B, merged
            // C, D}.
            foreach (var node in append.GetItems)
            {
                if (!nodes.Any(q => IDT.Compare(q.GetID, node.GetID)))
                    nodes.Add(node);
            }

            // Only the rebuilt node and the children matched on both sides get type added to their
            // relevance.
            return new IdentNode(original.GetID, nodes, RelevanceBuilder.AddApplicants(original.GetRelevance, new[] { type }), null);
        }

    }
}
