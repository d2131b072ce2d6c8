using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory
{
    /// <summary>
    /// Builds live and read-only TOC nodes from library items; read-only trees are rebuilt as
    /// TocItem so the stored library is never shared with live nodes.
    /// </summary>
    public static class TocFactory
    {
        /// <summary>
        /// Create a new live node.
        /// </summary>
        /// <param name="id">The ID of the node</param>
        /// <param name="source">Meta data about the node from the library</param>
        /// <param name="page">The page the node references</param>
        public static ITocLive Create(Identifier id, ITocItem source, string page)
        {
            // A null id falls back to the library item's own ID, so callers pass an id only to
            // give the node a new identity.
            return new TocLive(id ?? source.ID, source.Type, source.Index, source.MaxOccurs, page, source.Expressions);
        }

        /// <summary>
        /// Create a new live node at the root of the TOC.
        /// </summary>
        public static ITocLive Root()
        {
            // The root has no ID, page or expressions and index 0, so sibling indexes handed out
            // by AssignIndexs start above it at 1.
            return new TocLive(null, default(TocType), (short)0, null, null, null);
        }

        /// <summary>
        /// Create a new live node from the library being sure not to
        /// modify the library itself.
        /// </summary>
        /// <param name="expressions">Used to override the expressions assigned or calc'd for this element</param>
        public static ITocLive CopyToLive(ITocItem source, Identifier id, bool recurse = true, IEnumerable<IExpression> expressions = null)
        {
            // A null id keeps the source ID, as in Create.
            if (id == null)
            {
                id = source.ID;
            }

            // The page is left null here and filled below only when the source is itself a live
            // node.
            var result = new TocLive(id, source.Type, source.Index, source.MaxOccurs, null, expressions ?? source.Expressions);

            // A non-template source is cast to ITocLive without a check, so every non-template
            // item reaching this point must be live or the copy throws.
            if (!source.Template)
            {
                var st = source as ITocLive;
                result.Label = st.Label;
                result.Tooltip = st.Tooltip;
                result.Page = st.Page;
                result.Value = st.Value;
                result.IsEnabled = st.IsEnabled;
                result.IsVisible = st.IsVisible;
            }

            // optionally, walk the children

            if (recurse && source.Children.Any())
            {
                foreach (var child in source.Children)
                {
                    // Repeatable templates are attached as the same instance rather than copied,
                    // so later instances can still be created from the library template;
                    // everything else is copied so edits never reach the library.
                    if (child.Template && child.MaxOccurs != null)
                    {
                        result.AddChild(child);
                    }
                    else
                    {
                        // Children are always copied with recursion on and their own IDs, whatever
                        // id was passed for the parent.
                        result.AddChild(CopyToLive(child, null));
                    }
                }
            }

            return result;
        }

        public static ITocLive CreateCustom(Identifier id, TocType type, short index, short? maxOccurs, string page, 
            IEnumerable<IExpression> expressions, IEnumerable<ITocItem> children)
        {
            var result = new TocLive(id, type, index, maxOccurs, page, expressions);

            // A null children list gives a node with no children rather than failing.
            if (children != null)
            {
                foreach (var child in children)
                {
                    result.AddChild(child);
                }
            }

            return result;
        }

        /// <summary>
        /// This reorgs TOC items into their TocItem class so that they can be stored as readonly collections in the store.  TOC handling code assumes children collections are sorted.
        /// </summary>
        public static IEnumerable<ITocItem> ReadonlyCollection(IEnumerable<ITocItem> source)
        {
            var tmp = new List<ITocItem>();
            foreach (var s in source)
            {
                // Recursion rebuilds the whole subtree as TocItem; order is kept as given, so
                // callers must pass children already sorted.
                tmp.Add(new TocItem(s.ID, s.Type, s.Index, s.MaxOccurs, ReadonlyCollection(s.Children), s.Expressions, null, null, null));
            }
            return tmp;
        }

        public static IDictionary<string, IPageIndex> ReadonlyPageIndex(IDictionary<string, IPageIndexBuilder> source)
        {
            IDictionary<string, IPageIndex> store = new Dictionary<string, IPageIndex>();
            foreach (var k in source.Keys)
            {
                var v = source[k];
                // Add throws on a duplicate key, though keys come from a dictionary and so are
                // unique.
                store.Add(k, new PageIndex(v.Identifiers, v.Layouts, v.QuebecVaries));
            }
            return store;
        }

        public static IDictionary<string, ITocIndex> ReadonlyTocIndex(IDictionary<string, ITocIndexBuilder> source)
        {
            IDictionary<string, ITocIndex> store = new Dictionary<string, ITocIndex>();
            foreach (var k in source.Keys)
            {
                var v = source[k];
                store.Add(k, new TocIndex(v.ID, v.Identifiers, v.Pages, v.Labels, v.Tooltips));
            }
            return store;
        }



        /// <summary>
        /// Given a set of Toc items, search the library for an index entry to
        /// set the label (and later, tooltip).
        /// 
        /// Should call later, as lifting items out of their lists will allow programmed items to be
        /// deleted properly.
        /// </summary>
        public static void SetTocStrings(IEnumerable<ITocItem> source, ILibraryStore store, LanguageEnum lang)
        {
            // Where so that we skip any attempting to set strings for programmed items.
            foreach (ITocLive st in source.Where(q => q is ITocLive))
            {
                // The printed ID is the key into the TOC index; a node with no entry throws
                // KeyNotFoundException, as does a missing label for the language.
                var key = IDT.PrintVal(st.ID);
                var entry = store.TocIndex[key];
                st.Label = entry.Labels[lang];
                // Tooltips are optional per language, while a label is required.
                st.Tooltip = entry.Tooltips.ContainsKey(lang) ? entry.Tooltips[lang] : null;
                if (st.Children.Any()) // expressions or modules
                {
                    SetTocStrings(st.Children, store, lang);
                }
            }
        }

        /// <summary>
        /// Single-node overload with the same rules; a non-live node is left unchanged and its
        /// children are not visited.
        /// </summary>
        public static void SetTocStrings(ITocItem source, ILibraryStore store, LanguageEnum lang)
        {
            // where so that we skip any attempting to set strings for programmed items.
            if (!(source is ITocLive st))
            {
                return;                
            }

            var key = IDT.PrintVal(st.ID);
            var entry = store.TocIndex[key];
            st.Label = entry.Labels[lang];
            st.Tooltip = entry.Tooltips.ContainsKey(lang) ? entry.Tooltips[lang] : null;
            if (st.Children.Any()) // expressions or modules
            {
                SetTocStrings(st.Children, store, lang);
            }
        }

        /// <summary>
        /// Renumbers each sibling list 1, 2, 3 in enumeration order, restarting at 1 for every
        /// child list; each item must be ITocLive or the foreach cast throws.
        /// </summary>
        public static void AssignIndexs(IEnumerable<ITocItem> source)
        {
            var i = (short)0;
            foreach (ITocLive tocLive in source)
            {
                // Pre-increment makes the first sibling 1, not 0; short overflows past 32767
                // siblings.
                tocLive.Index = ++i;
                if (tocLive.Children.Any())
                {
                    AssignIndexs(tocLive.Children);
                }
            }
        }
    }
}
