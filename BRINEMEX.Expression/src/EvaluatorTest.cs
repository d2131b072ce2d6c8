/*
 * Builds a full in-memory tree for one tax type, year and applicant type from a library store,
 * then prints every dynamic keyword that ended up linked to more than one table-of-contents page.
 * TestFullTocCreation drives the sequence: globals are created, bound and evaluated, then
 * structures, then the TOC tree is built from the evaluated structures and bound and evaluated in
 * turn. CreateTestKeywords and CreateTestToc recurse through child definitions. CreateTestToc
 * reads the root held in a field, so it only works after TestFullTocCreation has created that
 * root. The injected globals and structure data passed here are empty, so no structure values or
 * instanced keywords come from data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Utilities;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using System.Text;

namespace BRINEMEX.Expression
{
    public class EvaluatorTest
    {
        #region Variables
        /// <summary>
        /// Resolved once per tax type and year; it supplies the reference globals, structures and
        /// TOC items, and the TocIndex that CreateTestToc uses to find pages and identifiers.
        /// </summary>
        private readonly ILibraryStore store;
        private readonly ApplicantType appType;
        private string prov;
        /// <summary>
        /// Replaced on each TestFullTocCreation call; CreateTestToc asks it for next instance
        /// numbers and uses it to duplicate keywords.
        /// </summary>
        private IRootHelper root;
        #endregion

        #region Constructors

        public EvaluatorTest(TaxTypeEnum type,short year, ApplicantType appType)
        {
            this.store = StoreFactory.GetStore(type, year);
            this.appType = appType;
        }
        #endregion

        #region Methods

        public void TestFullTocCreation(string province)
        {
            this.prov = province;
            this.root = new RootHelper(1, 1, true);

            // Empty arrays mean no extra live globals and no structure data are injected, so
            // structures keep whatever the factories give them.
            root.AddGlobals(this.CreateTestGlobals(store.AllGlobals, new IGlobalLive[0]));
            root.AddStructures(this.CreateTestKeywords(store.AllStructure, new IStructureData[0]));
            // Each tier is bound and then evaluated before the next tier is added, and the TOC is
            // only created from root.Structures after they have been evaluated.
            RootEvaluator.BindGlobals(root, root.Globals, true);
            RootEvaluator.EvalGlobals(root, root.Globals);
            RootEvaluator.BindStructures(root, root, root.Structures, true);
            RootEvaluator.EvalStructures(root, root.Structures);
            root.AddItems(this.CreateTestToc(store.AllToc, root.Structures, null));
            RootEvaluator.BindItems(root, root, root.Toc, true);
            RootEvaluator.EvalItems(root, root.Toc);

            // Static keywords are skipped; only dynamic ones can be spread over several pages.
            var dynamicKeywords = root.Structures.Where(q => !q.Static);
            foreach(IStructureLive key in dynamicKeywords)
            {
                // A keyword with two or more links prints one line, for example "K is linked to
                // multiple pages. P1 #1;P2 #3;", listing each linked item's ID and MaxOccurs.
                if(key.TocLinks.Count() > 1)
                {
                    var sb = new StringBuilder();
                    sb.Append(key.ID.Print() + " is linked to multiple pages. ");
                    foreach(var link in key.TocLinks)
                    {
                        sb.Append(link.Item.ID.PrintVal());
                        sb.Append(" #" + link.Item.MaxOccurs + ";");
                    }
                    Console.WriteLine(sb.ToString());
                }
            }
        }
        /// <summary>
        /// Wraps each reference global in a live global through GlobalFactory, then appends the
        /// injected live globals after them, in that order and with no duplicate check.
        /// </summary>
        private IEnumerable<IGlobalLive> CreateTestGlobals(IEnumerable<IGlobalItem> reference, IEnumerable<IGlobalLive> injected)
        {
            List<IGlobalLive> globals = new List<IGlobalLive>();
            foreach (var global in reference)
            {
                globals.Add(GlobalFactory.Create(global));
            }
            foreach (var inject in injected)
            {
                globals.Add(inject);
            }
            return globals;
        }

        /// <summary>
        /// Turns reference structure definitions into live items, recursing into children with the
        /// matching data's children. A definition with null MaxOccurs yields one item; any other
        /// yields a template wrapper followed by one item per instanced data entry.
        /// </summary>
        private IEnumerable<IStructureItem> CreateTestKeywords(IEnumerable<IStructureItem> reference, IEnumerable<IStructureData> data)
        {
            List<IStructureItem> structures = new List<IStructureItem>();
            foreach (var key in reference)
            {
                // Data entries matching this definition by CompareParts; both branches choose from
                // this set.
                var current = data.Where(q => q.GetID.CompareParts(key.ID));
                if (key.MaxOccurs == null)
                {
                    var dataBase = current.FirstOrDefault(q => q.GetID.Instance == null);
                    // Children are built from the non-instanced entry's children, or from an empty
                    // set when there is none.
                    var structure = StructureFactory.Create(null,key, this.CreateTestKeywords(key.Children, dataBase == null ? new IStructureData[0] : dataBase.GetChildren));
                    // This unbraced if covers the whole foreach below, so values are filled only
                    // when a non-instanced data entry exists.
                    if (dataBase != null)
                    foreach (var val in structure.Values)
                    { 
                        val.Object = dataBase.FindValue(val.ID, val.Type);
                    }
                    structures.Add(structure);
                }
                else
                {
                    // The template wrapper is added first, so the list holds the template and then
                    // its instances.
                    structures.Add(StructureFactory.Wrap(key));
                    foreach (IStructureData d in current.Where(q => q.GetID.Instance != null))
                    {
                        // Each instanced entry gives its own ID, page and values to a separate
                        // live item.
                        var value = StructureFactory.Create(d.GetID, key, this.CreateTestKeywords(key.Children, d.GetChildren));
                        value.Page = d.GetPage;
                        foreach(var val in value.Values)
                        {
                            val.Object = d.FindValue(val.ID, val.Type);
                        }
                        structures.Add(value);
                    }
                }

            }
            return structures;
        }
        
        /// <summary>
        /// Builds live TOC nodes for each reference item under the given parent, skipping items
        /// with no page relevant to the applicant type. Null MaxOccurs builds one node with
        /// children, MaxOccurs 1 builds one node without children, and any other value builds one
        /// node per keyword instance.
        /// </summary>
        private IEnumerable<ITocLive> CreateTestToc(IEnumerable<ITocItem> reference, IEnumerable<IStructureItem> data, ITocLive parent)
        {
            List<ITocLive> tocs = new List<ITocLive>();
            foreach (var item in reference)
            {
                string pageCode = item.ID.PrintVal();
                var tocIndex = this.store.TocIndex[pageCode];
                // The first page whose relevance accepts the applicant type; when none does, the
                // item and all its children are skipped.
                var page = tocIndex.Pages.FirstOrDefault(q => q.Relevance.CheckApplicant(appType))?.Page; 
                if (page != null)
                {
                    // Identifiers relevant to the applicant; they decide which structures are
                    // attached to the node as references.
                    var identNodes = tocIndex.Identifiers.Where(q => q.GetRelevance.CheckApplicant(appType));

                    //Schedules and areas that are not dynamic
                    if (item.MaxOccurs == null)
                    {
                        ITocLive build = TocFactory.Create(null, item, page);

                        ITocHelper helper = new TocHelper(null, build);
                        // Every non-static structure matching any of the identifiers is attached
                        // to this node.
                        foreach (IStructureLive key in data.Where(q => !q.Static && IDT.ComparePartsMany(q.ID, identNodes)))
                        {
                            helper.AddReference(key);
                        }
                        if (item.Children.Any())
                        {
                            IEnumerable<IStructureItem> structs = null;
                            // The children's search scope depends on the item type: a page passes
                            // all data on, a section passes only the structures it referenced, and
                            // a schedule passes an empty set.
                            switch (item.Type)
                            {
                                case TocType.Page:
                                    structs = data;
                                    break;
                                case TocType.Section:
                                    structs = helper.Structures;
                                    break;
                                case TocType.Schedule:
                                    structs = Enumerable.Empty<IStructureItem>();
                                    break;
                            }
                            // Children are built recursively with this node as their parent and
                            // added in the order returned.
                            foreach (var link in CreateTestToc(item.Children, structs, build))
                            {
                                build.AddChild(link);
                            }
                        }
                        // Each of the three branches throws before adding a node without a page.
                        if (build.Page == null)
                        {
                            throw new Exception("page cannot be null");
                        }
                        tocs.Add(build);
                    }
                    //parent singles
                    else if (item.MaxOccurs == 1)
                    {
                        // Same as the single case above, except that child items are never built.
                        ITocLive build = TocFactory.Create(null, item, page);
                        ITocHelper helper = new TocHelper(null, build);
                        foreach (IStructureLive key in data.Where(q => !q.Static && q.ID.ComparePartsMany(identNodes)))
                        {
                            helper.AddReference(key);
                        }
                        if (build.Page == null)
                        {
                            throw new Exception("page cannot be null");
                        }
                        tocs.Add(build);
                    }
                    else
                    {
                        // single template redundant on Areas/Children
                        bool rootSingle = identNodes.Count() == 1;

                        //Grab total number of instances that is above current amount.
                        int maxInstance = 1;
                        // maxInstance starts at 1 and rises to the largest next instance the root
                        // reports for any identifier; next instances 2 and 4 give 4, and a null
                        // count never raises it.
                        foreach (var id in identNodes)
                        {
                            var count = root.GetNextInstance(id);
                            if (count > maxInstance)
                            {
                                maxInstance = count.Value;
                            }
                        }
                        foreach (var id in identNodes)
                        {
                            // For each identifier, the first structure matching its template is
                            // duplicated at maxInstance, so every identifier gets a keyword at the
                            // same instance number, such as 4 in the example above.
                            if (data.FirstOrDefault(q => q.ID.CompareTemplate(id,true)) is IStructureLive structure)
                            {
                                root.DuplicateKeyword(structure, id.FromCombineInstance((short)maxInstance));
                            }
                        }

                        // Dictionary of instances and their local data
                        var coll = new Dictionary<short, List<IStructureItem>>();
                        foreach (var id in identNodes)
                        {
                            // Non-static structures matching an identifier's template are grouped
                            // by instance number; those with no instance are left out.
                            foreach (var key in data.Where(q => !q.Static && q.ID.CompareTemplate(id, false)))
                            {
                                if (key.ID.Instance is short inst)
                                {
                                    if (!coll.ContainsKey(inst))
                                    {
                                        coll.Add(inst, new List<IStructureItem>());
                                    }
                                    coll[inst].Add(key);
                                }
                            }
                        }

                        //Create all versions of the parent.
                        foreach (short inst in coll.Keys)
                        {

                            // grab the Page associated with the Keyword.
                            if (rootSingle && item.Type != TocType.Section)
                            {
                                // With one identifier and an item that is not a section, an
                                // instance is skipped when its first keyword has a page that does
                                // not match the page part of this item's ID.
                                if (coll[inst].FirstOrDefault() is IStructureLive structure)
                                {
                                    if (structure.Page != null && !IDT.CompareIdentPart(item.ID, PartKey.Page, structure.Page))
                                    {
                                        continue;
                                    }
                                }
                            }

                            // The node's ID is the item ID combined with the instance number, so
                            // each instance gets its own node.
                            ITocLive build = TocFactory.Create(item.ID.FromCombineInstance(inst), item, page);
                            ITocHelper helper = new TocHelper(null, build);

                            foreach (var id in identNodes)
                            {
                                foreach (IStructureLive key in coll[inst].Where(q => q.ID.CompareParts(id)))
                                {
                                    helper.AddReference(key);
                                }
                            }

                            if (item.Children.Any())
                            {
                                // Child items are built from the children of the first referenced
                                // structure; First needs at least one reference and throws
                                // InvalidOperationException when there is none.
                                foreach (var link in CreateTestToc(item.Children, helper.Structures.First().Children, build))
                                {
                                    build.AddChild(link);
                                }
                            }
                            if (build.Page == null)
                            {
                                throw new Exception("page cannot be null");
                            }
                            tocs.Add(build);
                        }
                    }
                }
            }
            return tocs;
        }

        #endregion
    }
}
