/*
 * Builds a table-of-contents tree with the same cursor scheme: path holds the nodes from the root
 * to Pointer, OpenNode descends into or creates a child, and CloseNode, SetPosition and
 * CloseAllNodes step back. Type, page and occurs are written straight onto Pointer. Labels and
 * tooltips go into the caller-supplied index dictionary, keyed by the printed node ID. Children of
 * node lists have their IDs rewritten on the way in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Factory.Objects;

namespace BRINEMEX.Factory.Builders
{
    public class TocBuilder
    {
        private readonly ITocLive root;
        private readonly List<ITocLive> path;
        private readonly List<ITocLive> appended;
        /// <summary>
        /// Language used by SetLabel and SetTooltip when none is given; the second constructor sets
        /// it to the default LanguageEnum value.
        /// </summary>
        private LanguageEnum lang;
        private IDictionary<string, ITocIndexBuilder> tempIndex;

        public TocBuilder(IDictionary<string, ITocIndexBuilder> tocIndex, LanguageEnum lang, ITocLive root)
        {
            this.lang = lang;
            this.tempIndex = tocIndex;
            this.root = root;
            this.path = new List<ITocLive>();
            this.appended = new List<ITocLive>();

            this.path.Add(root);
        }

        public TocBuilder(IDictionary<string, ITocIndexBuilder> tocIndex, ITocLive root)
        {
            this.lang = default(LanguageEnum);
            this.tempIndex = tocIndex;
            this.root = root;
            this.path = new List<ITocLive>();
            this.appended = new List<ITocLive>();

            this.path.Add(root);
        }

        public ITocLive Pointer
        {
            get { return this.path.Last(); }
        }

        /// <summary>
        /// Pops nodes until path holds at most i entries, counting the root; e.g. depth 4 with i =
        /// 2 pops twice, leaving the root and its first child. i = 0 also removes the root, and
        /// Pointer then throws until CloseAllNodes.
        /// </summary>
        public void SetPosition(int i)
        {
            var count = this.path.Count();
            while (count > i)
            {
                this.CloseNode();
                count = this.path.Count();
            }
        }

        public bool IsRoot
        {
            get { return this.Pointer == this.root; }
        }

        public bool IsNull
        {
            get { return this.root == null; }
        }

        public IEnumerable<Identifier> RootIdentifiers
        {
            get
            {
                var ids = new List<Identifier>();
                if (this.root != null)
                {
                    foreach (IStructureItem item in this.appended)
                    {
                        ids.Add(item.ID);
                    }
                }
                return ids;
            }
        }

        public IdentifierPath CurrentPath
        {
            get
            {
                var path = new IdentPathBuilder(ExpressionStart.Backward);
                foreach (var item in this.path)
                {
                    path.Append(item.ID);
                }
                return path.Complete();
            }
        }

        public void OpenNode(Identifier id, TocType type, string page = null, short? occurs = null, IEnumerable<IExpression> expressions = null)
        {
            CreateNode(this.Pointer, id, type, page, occurs, expressions);
        }

        private void CreateNode(ITocLive parent, Identifier id, TocType type, string page, short? occurs, IEnumerable<IExpression> expressions = null)
        {
            if (id == null)
            {
                throw new Exception();
            }
            // Opening a child under a Combined node first turns that parent into a NodeList.
            if (parent.Type == TocType.Combined)
            {
                ((TocLive)parent).Type = TocType.NodeList;
            }
            // Under a NodeList every child gets a single Toc identifier built from the printed
            // form of id and loses its occurs limit, and a Combined child becomes TableChild.
            if (parent.Type == TocType.NodeList)
            {
                id = IDT.FromSingle(IdentifierType.Toc, default(PartType), 0, IDT.PrintVal(id), null);
                occurs = null;
                if (type == TocType.Combined)
                {
                    type = TocType.TableChild;
                }
            }

            // Matching uses the full IDT.Compare here; an existing child is reused unchanged, so
            // the type, page, occurs and expressions passed in are ignored for it.
            var child = parent.Children.FirstOrDefault(q =>
            {
                return q.ID != null && IDT.Compare(q.ID, id);
            }) as ITocLive;

            // An id equal to the parent's own ID opens nothing and leaves path unchanged.
            if (child == null && IDT.Compare(parent.ID, id))
            {
                return;
            }

            if (child == null)
            {
                var item = new TocLive(id, type, 0, occurs, page, expressions);
                parent.AddChild(item);
                child = item;
            }
            // Only direct children of the root are recorded, each once by reference.
            if (parent == this.root && !this.appended.Contains(child))
            {
                this.appended.Add(child);
            }
            this.path.Add(child);
        }

        public void CloseNode()
        {
            this.path.Remove(this.path.Last());
        }

        /// <summary>
        /// Returns the cursor to the root in one step from any depth, including from an empty path.
        /// </summary>
        public void CloseAllNodes()
        {
            this.path.Clear();
            this.path.Add(root);
        }

        /// <summary>
        /// Adds a label for the current node in l, or in the builder's language when l is null,
        /// creating the index entry under the node's printed ID on first use.
        /// </summary>
        public void SetLabel(string label, LanguageEnum? l = null)
        {
            var key = IDT.PrintVal(Pointer.ID);
            if (!this.tempIndex.ContainsKey(key))
            {
                this.tempIndex[key] = new TocIndexBuilder(key);
            }
            var temp = this.tempIndex[key];
            temp.AddLabel(l == null ? this.lang : l.Value, label);
        }

        public void SetTooltip(string tip, LanguageEnum? l = null)
        {
            var key = IDT.PrintVal(Pointer.ID);
            if (!this.tempIndex.ContainsKey(key))
            {
                this.tempIndex[key] = new TocIndexBuilder(key);
            }
            var temp = this.tempIndex[key];
            temp.AddTooltip(l == null ? this.lang : l.Value, tip);
        }

        /// <summary>
        /// These setters cast Pointer to TocLive and throw InvalidCastException for any other
        /// ITocLive implementation.
        /// </summary>
        public void SetType(TocType type)
        {
            ((TocLive)Pointer).Type = type;
        }

        public void SetPage(string page)
        {
            ((TocLive)Pointer).Page = page;
        }

        public void SetOccurs(short? occurs)
        {
            ((TocLive)Pointer).MaxOccurs = occurs;
        }

        /// <summary>
        /// Sets the page on the current node, then, if pageIndex is given, passes the page and the
        /// index's identifiers to the index entry stored under the page name. That key is the page
        /// string, not the node's printed ID, and when no such entry exists only the page is set.
        /// </summary>
        public void AssociatePage(IPageLink page, IPageIndex pageIndex)
        {
            if (page != null)
            {
                this.SetPage(page.Page);
                ITocIndexBuilder index;
                if (tempIndex.TryGetValue(page.Page, out index))
                {
                    if (pageIndex != null)
                    {
                        index.AssociatePage(page, pageIndex.Identifiers);
                    }
                }
            }
        }
    }
}
