/*
 * Builds a read-only library store for one tax type and year from WIGL page files and XML sources.
 * BuildLibrary loads the toc, globals and results XML, then parses the English and French page
 * files into page builders keyed by page name, with Quebec variants kept under a "-QC" suffix.
 * RecursePages walks the parsed toc once per applicant type, appending page data to the shared
 * structure tree under gate nodes and recording identifiers and page links in the toc builders,
 * while BuildTocGate copies page toc entries under question items with relevance expressions.
 * InterpretToc then turns the toc into live items, results layouts are added, and the builders are
 * handed to the returned store. The three builder dictionaries are instance state reset at the
 * start of each BuildLibrary call, so the private steps depend on running in that order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml.Linq;

using System.Data;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Keywords;


using BRINEMEX.Utilities.Tools;


using BRINEMEX.Factory.Objects;
using BRINEMEX.Factory.Builders;
using BRINEMEX.Factory.Source;

namespace BRINEMEX.Factory.Wigl
{
    /// <summary>
    /// Factory for importing WIGL and XML data sets and creating a library object.
    /// </summary>
    public partial class WiglFactory : ITaxContext, ILibraryStoreFactory
    {
        #region [Variables & Constants]

        /// <summary>
        /// Tax type and year are fixed at construction; they select which XML and page files
        /// getSources and ParseAllWigl read.
        /// </summary>
        private readonly TaxTypeEnum taxType;
        private readonly short taxYear;

        /// <summary>
        /// Raw toc, globals and results XML, filled by getSources at the start of BuildLibrary and
        /// read by the parsers afterwards; they stay null until then.
        /// </summary>
        private XElement tocXML;
        private XElement globalXML;
        private XElement resultsXML;


        /// <summary>
        /// Keyword ID to use the ugly gate at the start of every client/spouse logic structure.
        /// </summary>
        private const int gateKWID = ReservedKeywordID.GATE_COMMAND;

        /// <summary>
        /// Dictionary to help track information related to pages until they can be completely built.
        /// </summary>
        private IDictionary<string, IPageIndexBuilder> indexPageBuilder;

        /// <summary>
        /// Dictianary to help track information related to toc until the tree can be completely built.
        /// </summary>
        private IDictionary<string, ITocIndexBuilder> indexTocBuilder;

        /// <summary>
        /// Dictionary to help track information releated to variables until they can be compoletly built.
        /// </summary>
        private IDictionary<string, IResourceVariable> indexVarsBuilder;

        /// <summary>
        /// Structure object that represents the client/spouse concept for a page.
        /// </summary>
        private IStructureItem gateKW = new StructureItem(IDT.FromSingle(IdentifierType.Keyword, PartType.Meta, PartKey.KW, gateKWID), null, null, Enumerable.Empty<IStructureItem>(), null, null, null);

        /// <summary>
        /// Matches tilde-led tokens, trying the alternatives left to right: text starting with ~NN,
        /// a lazily matched ~K ... ~/K span, a lazily matched ~U ... ~/U span, or else a tilde
        /// followed by every character up to the next tilde.
        /// </summary>
        private Regex rgxWigl = new Regex ("~NN(^~NN)*|~K.*?~/K|~U.*?~/U|~[^~]*", RegexOptions.Compiled);

        #endregion [Variables & Constants]

        /// <summary>
        /// Initializes a new instance of the <see cref="WiglFactory"/> class.
        /// </summary>
        /// <param name="taxType">
        /// The tax Type.
        /// </param>
        /// <param name="taxYear">
        /// The tax Year.
        /// </param>
        public WiglFactory (TaxTypeEnum taxType, short taxYear)
        {
            // Only stores the key values; nothing is loaded until BuildLibrary runs.
            this.taxType = taxType;
            this.taxYear = taxYear;
        }
                       
        /// <summary>
        /// Gets the Form
        /// </summary>
        public TaxTypeEnum TaxMode => taxType;

        /// <summary>
        /// Gets the Year
        /// </summary>
        public TaxYear Year => (TaxYear)taxYear;

        /// <summary>
        /// Gets the Language
        /// </summary>
        public LanguageEnum Language => LanguageEnum.Default;

        #region [Build Library]

        /// <summary>
        /// Generates a complete Library object from the current WIGL package.
        /// </summary>
        /// <returns>Library contained IDictionary.</returns>
        public ILibraryStore BuildLibrary (IFactoryContext context)
        {
            // Without a caller-supplied context, all keywords for this tax context are loaded and
            // wrapped in a new context rooted at a new StructureLive, and the same dictionary is
            // passed to IDT.SetKeywordDictionary.
            if (context == null)
            {
                var g = KeywordDictionaryFactory.LoadAll(this);
                context = new FactoryContext(g, new StructureLive());
                IDT.SetKeywordDictionary(g);
            }

            // Must run first, because GlobalParser, TocParser and CreateResultsPages read the XML
            // fields it fills.
            getSources();

            // The builder dictionaries are recreated on every call, so a second BuildLibrary on
            // the same factory starts from nothing; TocParser fills the toc builders, ParseAllWigl
            // the page builders, and RecursePages reads both.
            indexPageBuilder = new Dictionary<string, IPageIndexBuilder>();
            indexTocBuilder = new Dictionary<string, ITocIndexBuilder>();
            indexVarsBuilder = new Dictionary<string, IResourceVariable>();

            /*
                     * Take global XML to produce read-only global collection 
                     */
            var globalDict = GlobalParser.BuildGlobals(globalXML);

            /* 
                     * Take toc XML data and pass it to factory for readonly collection.
                     */
            var processedToc = TocParser.BuildToc(indexTocBuilder, tocXML);

            // Page builders must exist before RecursePages, which looks pages up by name, and a
            // name missing from the dictionary throws KeyNotFoundException except where its try
            // block skips that link.
            ParseAllWigl();

            /*Thebind the gate to the context structe so every child has it. */
            context.Structure.AddChild(gateKW);

            /*
                     * Recurse through collection to produce structure items.
                     * Recurse to produce page index item for each structure item.
                     */
            this.RecursePages(processedToc, context.Structure);
            // Read after RecursePages has appended page data and gate nodes under the root, so it
            // also includes the gate keyword item added just above.
            var newStructure = context.Structure.Children;

            // Turns the parsed toc into live items, adding append expressions taken from the toc
            // builders; indexes are then assigned across the resulting tree.
            var newToc = InterpretToc(this.indexTocBuilder, this.indexPageBuilder, processedToc);

            TocFactory.AssignIndexs(newToc);

            // Runs after RecursePages, so any results page it adds to the page index gets layouts
            // and an empty identifier list but no structure.
            CreateResultsPages(context);

            // Counts the ApplicantType members; for example, three members give 3.
            int applicantvarities = 0;
            foreach (var p in Enum.GetValues(typeof(ApplicantType)))
            {
                ++applicantvarities;
            }

            // Rewrites each toc builder's identifiers, keeping relevance only when it names some
            // but not all applicant categories. With 3 applicant types, a relevance holding 1 or 2
            // Category entries is kept, while 0 or 3 is replaced by EmptyRLC.
            foreach (var a in this.indexTocBuilder.Keys)
            {
                ITocIndexBuilder toc = this.indexTocBuilder [a];
                var ids = new List<IdentifierNode> ();
                // ToList snapshots the identifiers before SetIdentifiers replaces them.
                foreach (var i in toc.Identifiers.ToList())
                {
                    int categories=i.GetRelevance.Includes.Count(q => q.Type == RelevanceType.Category);
                    if(categories!=0 && categories!=applicantvarities){
                        ids.Add(new IdentNode(i.GetID,i.GetItems,i.GetRelevance));
                    }
                    else{
                        ids.Add(new IdentNode(i.GetID,i.GetItems,EmptyRLC.Instance));
                    }
                }
                toc.SetIdentifiers(ids);
            }


            // The store gets read-only wrappers of the globals, toc, structure and both indexes,
            // while the variables dictionary is passed as it is; the keyword dictionary comes from
            // the context, which is the one created above when none was supplied.
            return new LibraryStore(taxType, taxYear,
                GlobalFactory.ReadOnlyGlobals(globalDict),
                TocFactory.ReadonlyCollection(newToc),
                StructureFactory.ReadonlyCollection(newStructure),
              
                TocFactory.ReadonlyPageIndex(this.indexPageBuilder),
                TocFactory.ReadonlyTocIndex(this.indexTocBuilder),
                this.indexVarsBuilder,
                Enumerable.Empty<BRINEMEX.Infrastructure.Interfaces.Identifier>())// due to wigl, there are no defaults.
            {
                KeywordDictionary = context.VR
            };
        }

        /// <summary>
        /// Loads the toc, globals and results XML for this tax type and year in the default
        /// language; the results file is read as ISO-8859-1 and the other two as UTF-8.
        /// </summary>
        private void getSources(){
                        DataRequest dataRequest = new DataRequest();

            dataRequest.TaxType = this.taxType;
            dataRequest.TaxYear = this.taxYear;

            dataRequest.Language = LanguageEnum.Default;
            tocXML = xGetXml.XmlElem (xGetXml.MapXmlPath (
                                                                dataRequest.TaxType,
                                                                dataRequest.TaxYear, 
                                                                dataRequest.Language,
                                                                "_toc.xml"),
                                                    true, false, "UTF-8");
            globalXML = xGetXml.XmlElem (xGetXml.MapXmlPath (
                                                                dataRequest.TaxType,
                                                                dataRequest.TaxYear, 
                                                                dataRequest.Language,
                                                                "_globals.xml"),
                                                    true, false, "UTF-8");

            resultsXML = xGetXml.XmlElem (xGetXml.MapXmlPath (
                                                                dataRequest.TaxType,
                                                                dataRequest.TaxYear, 
                                                                dataRequest.Language,
                                                                "_xigl.xml"),
                                                    true, false, "ISO-8859-1");
        
        }

        /// <summary>
        /// Helper method for creating an identifier node collection from a structure item collection.
        /// </summary>
        /// <param name="source">Source collection of structure items.</param>
        /// <returns>A new <see cref="IEnumerable{IdentifierNode}"/></returns>
        private IEnumerable<IdentifierNode> CreateIdentifierNodes (IEnumerable<IStructureItem> source)
        {
            // Mirrors a structure tree as identifier nodes, one per item with its children
            // converted recursively; a null source gives an empty list, which also ends the
            // recursion at leaves whose Children is null.
            var list = new List<IdentifierNode>();

            if (source == null)
            {
                return (list);
            }

            foreach(var item in source)
            {
                list.Add (new IdentNode(item.ID, this.CreateIdentifierNodes (item.Children)));
            }

            return (list);
        }
        #endregion [Build Library]

        #region [Parse Wigl]

        /// <summary>
        /// Pages are stored in an array by their page name. Each name can then be located by a ordinal name.
        /// </summary>
        private void ParseAllWigl ()
        {
            // The page file base name takes the last two digits of the year; for example, tax year
            // 2023 gives "UB1X23A", so English reads UB1X23A.dte and French reads UB1X23A.dtf.
            string ub1Name= "UB1X" + this.taxYear.ToString().Substring(2) + "A";
            string wiglpagename;
            IPageIndexBuilder page;
            ILayoutSection layout;

            // English pass: creates or updates one page builder per page name and adds the English
            // layout; the French pass below reuses those builders, so each page ends up with both
            // layouts.
            using (var english = new UB1File(xGetXml.MapPath (xGetXml.MapXmlPath (
                                                                this.taxType,
                                                                this.taxYear, 
                                                                LanguageEnum.Default,
                                                                ub1Name+".dte"))))
            {
                foreach (var page1 in english.GetAllPages(false))
                {
                    wiglpagename = page1.Key;

                    // Pages whose name starts with RES are left out here; results layouts are
                    // attached from the results XML in CreateResultsPages.
                    if (!wiglpagename.StartsWith("RES"))
                    {
                        // Reuses an existing builder so repeated names, and the later French pass,
                        // add to one entry instead of replacing it.
                        page = this.indexPageBuilder.ContainsKey (wiglpagename) ? this.indexPageBuilder [wiglpagename] : new PageIndexBuilder();

                        // When the page has a Quebec variant, the plain entry is limited to the
                        // rest of Canada, and the variant built below gets Quebec relevance.
                        if (english.QuebecVaries (wiglpagename)) {
                            page.Relevance = TaxJurisdiction.RestOfCanada;
                        }
                        
                        // AppendDataItems adds this language's data to the builder and returns its
                        // layout; identifiers are then rebuilt from the builder's data children so
                        // they include what was just appended.
                        layout = AppendDataItems (LanguageEnum.English, page1.Value, page);

                        page.Identifiers = CreateIdentifierNodes (page.Data.Children);
                        // The OR keeps the flag set once either language, or an earlier pass, has
                        // reported a Quebec variant.
                        page.QuebecVaries = page.QuebecVaries || english.QuebecVaries (wiglpagename);
                        page.AddLayout (LanguageEnum.English, layout);
                        this.indexPageBuilder [wiglpagename] = page;
                        // The Quebec variant is a separate builder keyed by the page name plus
                        // "-QC" (for example, "P100" gives "P100-QC"), built from the page text
                        // fetched with the Quebec flag set. RecursePages looks variants up by this
                        // same naming.
                        if(page.QuebecVaries){
                            string name= wiglpagename+"-QC";
                            //pageindex
                            IPageIndexBuilder qcpage = this.indexPageBuilder.ContainsKey (name) ? this.indexPageBuilder [name] : new PageIndexBuilder();
                            qcpage.Relevance = TaxJurisdiction.Quebec;
                            ILayoutSection qclayout = AppendDataItems (LanguageEnum.English, english.GetPageWigl(wiglpagename,true), qcpage);

                            qcpage.Identifiers = CreateIdentifierNodes(qcpage.Data.Children);
                            // Copies the flag so the -QC entry also reports a variant.
                            qcpage.QuebecVaries = qcpage.QuebecVaries || page.QuebecVaries;
                            qcpage.AddLayout(LanguageEnum.English, qclayout);
                            this.indexPageBuilder [name] = qcpage;
                        }
                    }
                }
            }

            // French pass: runs the same steps as the English loop, adding French layouts to the
            // same builders and -QC entries.
            using (var french = new UB1File(xGetXml.MapPath (xGetXml.MapXmlPath (
                                                                this.taxType,
                                                                this.taxYear, 
                                                                LanguageEnum.Default,
                   	                                            ub1Name+".dtf"))))
            {
                foreach (var page2 in french.GetAllPages(false))
                {
                    wiglpagename = page2.Key;

                    if (!wiglpagename.StartsWith("RES"))
                    {
                        page = this.indexPageBuilder.ContainsKey (wiglpagename) ? this.indexPageBuilder [wiglpagename] : new PageIndexBuilder();

                        if (french.QuebecVaries (wiglpagename)) {
                            page.Relevance = TaxJurisdiction.RestOfCanada;
                        }
                        
                        layout = AppendDataItems (LanguageEnum.French, page2.Value, page);

                        page.Identifiers = CreateIdentifierNodes (page.Data.Children);
                        page.QuebecVaries = page.QuebecVaries || french.QuebecVaries (wiglpagename);
                        page.AddLayout (LanguageEnum.French, layout);
                        this.indexPageBuilder [wiglpagename] = page;

                        // A page flagged only during the English pass still gets its French -QC
                        // layout here, because the flag was ORed into the shared builder.
                        if(page.QuebecVaries){
                            string name= wiglpagename+"-QC";
                            //pageindex
                            IPageIndexBuilder qcpage = this.indexPageBuilder.ContainsKey (name) ? this.indexPageBuilder [name] : new PageIndexBuilder();
                            qcpage.Relevance = TaxJurisdiction.Quebec;
                            ILayoutSection qclayout = AppendDataItems (LanguageEnum.French, french.GetPageWigl(wiglpagename,true), qcpage);

                            qcpage.Identifiers = CreateIdentifierNodes(qcpage.Data.Children);
                            qcpage.QuebecVaries = qcpage.QuebecVaries || page.QuebecVaries;
                            qcpage.AddLayout(LanguageEnum.French, qclayout);
                            this.indexPageBuilder [name] = qcpage;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Utilize xml parser to produce layouts for result pages.
        /// </summary>
        private void CreateResultsPages (IFactoryContext context)
        {
            // The same results XML is parsed twice, once per language, with context.Language set
            // before each parse; the context is left set to French afterwards.
            context.Language=BRINEMEX.Infrastructure.Enums.LanguageEnum.English;
            var eng = XiglParser.CreatePages(resultsXML, context);
            foreach (var kvp in eng)
            {
                string pageName = kvp.Key;
                IPageIndexBuilder page = null; 
                // Results pages that are not already indexed get a fresh builder with an empty
                // identifier sequence; existing entries only gain the results layout.
                if (this.indexPageBuilder.ContainsKey(pageName)){
                    page = this.indexPageBuilder[pageName];
                }else{
                    page = new PageIndexBuilder();
                    page.Identifiers=Enumerable.Empty<IdentifierNode>();//empty
                    this.indexPageBuilder[pageName]=page;
                }
                page.Layouts.Add(LanguageEnum.English, kvp.Value);
            }

            // French layouts go to the builders found or created in the English loop, or to new
            // ones if the French parse returns other names.
            context.Language=BRINEMEX.Infrastructure.Enums.LanguageEnum.French;
            var fre = XiglParser.CreatePages(resultsXML, context);
            foreach (var kvp in fre)
            {
                string pageName = kvp.Key;
                IPageIndexBuilder page = null; 
                if (this.indexPageBuilder.ContainsKey(pageName)){
                    page = this.indexPageBuilder[pageName];
                }else{
                    page = new PageIndexBuilder();
                    page.Identifiers=Enumerable.Empty<IdentifierNode>();//empty
                    this.indexPageBuilder[pageName]=page;
                }
                page.Layouts.Add(LanguageEnum.French, kvp.Value);
            }

        }
        #region RecursiveStructureBuilder

        /// <summary>
        /// Appends the children of parent, not parent itself.
        /// </summary>
        private IEnumerable<IStructureItem> RecurseApend (StructureBuilder builder,IStructureItem parent, short? maxOverride)
        {
            return RecurseApend(builder,parent.Children, maxOverride);
        }

        /// <summary>
        /// Opens one structure per item in the builder and recurses into its children between
        /// OpenStructure and CloseStructure, so the builder nests them. Only the top-level items
        /// are returned, because the recursive call's list is discarded; callers therefore register
        /// identifiers for a page's top-level items, each carrying its full subtree.
        /// </summary>
        private IEnumerable<IStructureItem> RecurseApend (StructureBuilder builder,IEnumerable<IStructureItem> items, short? maxOverride)
        {
            var structureitems = new List<IStructureItem>();
            foreach (IStructureItem item in items)
            {
                Identifier ident = item.ID;
                short? occurs = item.MaxOccurs;
                // With an override, items lacking an instance get instance 0, and every top-level
                // item takes the override as MaxOccurs; for example, an override of 5 opens each
                // item with MaxOccurs 5. Children are always opened with no override.
                if (maxOverride != null)
                {
                    if (item.ID.Instance == null)
                    {
                        ident = IDT.FromCombineInstance(item.ID, 0);
                    }
                    occurs = maxOverride; 
                }

                // The original item is returned even when an instance-0 identifier was opened in
                // its place.
                structureitems.Add (item);
                builder.OpenStructure (ident,
                  occurs,
                  item.Relevance,
                  item.Values as IEnumerable<IValueLive>,
                  item.Expressions,
                  null);
                if (item.Children.Any())
                { 
                    RecurseApend (builder,item,null);
                }
                builder.CloseStructure ();
            }
            return (structureitems);
        }

        /// <summary>
        /// Walks the toc tree, collecting the gate children and appending the page structures for every applicant type.
        /// </summary>
        /// <param name="collection">Toc items to walk.</param>
        /// <param name="structure">Structure the page data is appended to.</param>
        /// <param name="parent">Parent toc item, if any.</param>
        private void RecursePages (IEnumerable<ITocItem> collection, IStructureLive structure, ITocItem parent = null)
        {
            // For each toc item, once per applicant type, fills the toc builders with identifiers
            // and page links and appends page data to the live structure, then recurses with this
            // item as the parent. childStructure changes only for EndOfGate items, so their
            // children are appended under the set node.
            foreach (ITocLive item in collection)
            {
                // Toc builders are keyed by the printed toc ID.
                string strkey = IDT.PrintVal(item.ID);
                var index = indexTocBuilder[strkey];
                IStructureLive childStructure = structure;

                foreach (ApplicantType type in Enum.GetValues(typeof(ApplicantType)))
                {
                    int varients = 0;
                    var rcItems = new List<ITocLive>();
                    var qcItems = new List<ITocLive>();

                    // Question items gather the toc children of their pages into two lists:
                    // rcItems from the plain page and qcItems from the -QC page, or from the same
                    // page when there is no variant. Neither list holds duplicate IDs.
                    if (item.Type == TocType.Question)
                    {
                        // Directly under an EndOfGate item a single page is used: the item's own
                        // page, swapped for the first linked page containing "EE" when the parent
                        // key contains "E", or for one containing "CAIS" when the parent key ends
                        // in NA or NC. If both tests match, CAIS wins because it is checked
                        // second, and varients stays 0.
                        if (parent != null && parent.Type == TocType.EndOfGate)
                        {
                            string pageName = item.Page;
                            string parentkey = IDT.PrintVal(parent.ID);
                            if (parentkey.Contains("E"))
                            {
                                if (index.Pages.Any(q => q.Page.Contains("EE")))
                                {
                                    pageName = index.Pages.First(q => q.Page.Contains("EE")).Page;
                                }
                            }
                            if (parentkey.EndsWith("NA") || parentkey.EndsWith("NC"))
                            {
                                if (index.Pages.Any(q => q.Page.Contains("CAIS")))
                                {
                                    pageName = index.Pages.First(q => q.Page.Contains("CAIS")).Page;
                                }
                            }

                            var page = indexPageBuilder[pageName];
                            var qcpage = indexPageBuilder[page.QuebecVaries ? pageName + "-QC" : pageName];

                            foreach (ITocLive toc in page.Toc.Children)
                            {
                                if (!rcItems.Any(q => IDT.Compare(q.ID, toc.ID)))
                                {
                                    rcItems.Add(toc);
                                }
                            }

                            foreach (ITocLive toc in qcpage.Toc.Children)
                            {
                                if (!qcItems.Any(q => IDT.Compare(q.ID, toc.ID)))
                                {
                                    qcItems.Add(toc);
                                }
                            }
                        }
                        else
                        {
                            // Otherwise every page relevant to this applicant contributes, and
                            // varients is how many such pages there are. Each toc entry's Value
                            // gathers the names of the pages it came from; for example, an entry
                            // found on P1 and then P2 gets "P1;P2;" appended, and BuildTocGate
                            // later reads these names.
                            varients = index.Pages.Count(q => q.Relevance.CheckApplicant(type));
                            foreach (var link in index.Pages.Where(q => q.Relevance.CheckApplicant(type)))
                            {
                                string pageName = link.Page;
                                var page = indexPageBuilder[pageName];
                                var qcpage = indexPageBuilder[page.QuebecVaries ? pageName + "-QC" : pageName];

                                foreach (ITocLive toc in page.Toc.Children)
                                {
                                    if (!rcItems.Any(q => IDT.Compare(q.ID, toc.ID)))
                                    {
                                        toc.Value = toc.Value + pageName + ";";
                                        rcItems.Add(toc);
                                    }
                                    else
                                    {
                                        var found = rcItems.First(q => IDT.Compare(q.ID, toc.ID));
                                        found.Value = found.Value + pageName + ";";
                                    }
                                }

                                foreach (ITocLive toc in qcpage.Toc.Children)
                                {
                                    if (!qcItems.Any(q => IDT.Compare(q.ID, toc.ID)))
                                    {
                                        toc.Value = toc.Value + pageName + ";";
                                        qcItems.Add(toc);
                                    }
                                    else
                                    {
                                        var found = qcItems.First(q => IDT.Compare(q.ID, toc.ID));
                                        found.Value = found.Value + pageName + ";";
                                    }
                                }
                            }
                        }

                        // An entry found only in the plain list is tagged RC, and one found only
                        // in the -QC list is tagged QC; entries in both lists stay untagged. When
                        // the page has no Quebec variant, both lists hold the same IDs, so nothing
                        // is tagged.
                        foreach (var rc in rcItems)
                        {
                            if (!qcItems.Any(q => IDT.Compare(q.ID, rc.ID)))
                            {
                                rc.Value += "RC;";
                            }
                        }

                        foreach (var qc in qcItems)
                        {
                            if (!rcItems.Any(q => IDT.Compare(q.ID, qc.ID)))
                            {
                                qc.Value += "QC;";
                            }
                        }

                        // The plain list is always passed with no jurisdiction; the Quebec list is
                        // passed only when it has entries.
                        BuildTocGate(rcItems, item, varients, null, type);
                        if (qcItems.Any())
                        {
                            BuildTocGate(qcItems, item, varients, TaxJurisdiction.Quebec, type);
                        }
                    }

                    // Second phase for this applicant: each relevant page link is handled
                    // according to the item's TocType.
                    foreach (var link in index.Pages.Where(q => q.Relevance.CheckApplicant(type)))
                    {
                        string pageName = link.Page;
                        IPageIndexBuilder page = null;
                        // Looks up the page and, for a variant, its -QC entry; if either name is
                        // missing, the indexer throws and the link is skipped. EndOfGate items
                        // need no page here, so page stays null for them.
                        try
                        {
                            page = item.Type != TocType.EndOfGate ? indexPageBuilder[pageName] : null;
                            if (item.Type != TocType.EndOfGate && page.QuebecVaries)
                            {
                                _ = indexPageBuilder[pageName + "-QC"];
                            }
                        }
                        catch
                        {
                            continue;
                        }

                        switch (item.Type)
                        {
                            case TocType.Question:
                                // A question records the first data child of its page, with its
                                // subtree, as this applicant's identifier, so the page needs at
                                // least one data child.
                                index.AddIdentifierFor(type, BuildIdentNode(indexPageBuilder[pageName].Data.Children.First()));
                                break;

                            case TocType.EndOfGate:
                            {
                                // Builds or reuses a set node under the current structure,
                                // identified by the first data item of the key page with instance
                                // 0. GetKeyPage returns a printed toc key, which is used directly
                                // as a page name. An existing child with the same ID is reused, so
                                // several links or applicant types share one node.
                                string keyPage = GetKeyPage(item.Children);
                                var keyId = indexPageBuilder[keyPage].Data.Children.First().ID;
                                var setID = IDT.FromCombineInstance(keyId, 0);
                                var gate = structure.Children.FirstOrDefault(q => q.ID != null && IDT.Compare(q.ID, setID)) as IStructureLive;
                                if (gate == null)
                                {
                                    var newGate = new StructureLive(setID, item.MaxOccurs, null, null, null, null, null);
                                    structure.AddChild(newGate);
                                    gate = newGate;
                                }
                                // This item's children will be appended under this node by the
                                // recursion at the end of the outer loop.
                                childStructure = gate;
                                index.AddIdentifierFor(type, new IdentNode(setID, new IdentifierNode[0]));
                                break;
                            }

                            case TocType.Layout:
                            {
                                // The first page carrying an Append value sets the toc builder's
                                // AppendValue; later pages do not overwrite it.
                                if (indexPageBuilder[pageName].Append != null && index.AppendValue == null)
                                {
                                    index.AppendValue = indexPageBuilder[pageName].Append;
                                }
                                // A layout nested under another item defaults to one occurrence,
                                // and the named page is forced to one regardless.
                                if (parent != null && item.MaxOccurs == null)
                                {
                                    item.MaxOccurs = 1;
                                }
                                if (pageName == "P15002")
                                {
                                    item.MaxOccurs = 1;
                                }

                                // Only a MaxOccurs that is neither 1 nor null becomes an override;
                                // for example, MaxOccurs 4 makes each top-level item of the page
                                // carry MaxOccurs 4, with instance 0 where none was set.
                                short? maxOverride = item.MaxOccurs == 1 ? null : item.MaxOccurs;

                                // The builder is created over the current structure, and each
                                // top-level appended item is recorded as an identifier for this
                                // applicant.
                                foreach (var added in RecurseApend(new StructureBuilder(ref structure), indexPageBuilder[pageName].Data, maxOverride))
                                {
                                    index.AddIdentifierFor(type, BuildIdentNode(added));
                                }
                                // For a variant page, the -QC data is appended as well, with the
                                // same override.
                                if (page.QuebecVaries)
                                {
                                    foreach (var added in RecurseApend(new StructureBuilder(ref structure), indexPageBuilder[page.QuebecVaries ? pageName + "-QC" : pageName].Data, maxOverride))
                                    {
                                        index.AddIdentifierFor(type, BuildIdentNode(added));
                                    }
                                }
                                break;
                            }

                            case TocType.Gate:
                            {
                                // A gate page's Append value goes to the parent toc builder, and
                                // only when that builder has none yet; a Gate item is expected to
                                // have a parent here, because parent.ID is read.
                                if (indexPageBuilder[pageName].Append != null)
                                {
                                    string parentkey = IDT.PrintVal(parent.ID);
                                    var parentindex = indexTocBuilder[parentkey];
                                    if (parentindex.AppendValue == null)
                                    {
                                        parentindex.AppendValue = indexPageBuilder[pageName].Append;
                                    }
                                }

                                short? noOverride = null;
                                // If the structure's ID matches the first data item by parts, that
                                // item's children are appended straight into the structure rather
                                // than nesting the item again under a structure that already has
                                // its ID; otherwise all of the page's data children are appended.
                                var first = indexPageBuilder[pageName].Data.Children.FirstOrDefault();
                                IStructureItem source = !IDT.CompareParts(structure.ID, first.ID) ? indexPageBuilder[pageName].Data : first;

                                // The gate keyword structure is opened first, ahead of the page
                                // items.
                                RecurseApend(new StructureBuilder(ref structure), new[] { gateKW }, null);
                                foreach (var added in RecurseApend(new StructureBuilder(ref structure), source, noOverride))
                                {
                                    index.AddIdentifierFor(type, BuildIdentNode(added));
                                }

                                // The -QC page gets the same ID check against its own first data
                                // item before its items are appended.
                                if (page.QuebecVaries)
                                {
                                    string qcName = page.QuebecVaries ? pageName + "-QC" : pageName;
                                    var qcfirst = indexPageBuilder[qcName].Data.Children.FirstOrDefault();
                                    IStructureItem qcsource = !IDT.CompareParts(structure.ID, qcfirst.ID) ? indexPageBuilder[qcName].Data : qcfirst;
                                    foreach (var added in RecurseApend(new StructureBuilder(ref structure), qcsource, noOverride))
                                    {
                                        index.AddIdentifierFor(type, BuildIdentNode(added));
                                    }
                                }
                                break;
                            }
                        }
                    }
                }

                // Recurses with childStructure, which is the set node for an EndOfGate item and
                // the current structure otherwise.
                if (item.Children.Any())
                {
                    RecursePages(item.Children, childStructure, item);
                }
            }
        }

        /// <summary>
        /// Finds the page key of the first gate child, or of the first child when there is none.
        /// </summary>
        private string GetKeyPage (IEnumerable<ITocItem> items)
        {
            // Returns the first child key starting with G, otherwise the first child's key; items
            // must not be empty, because First throws on an empty sequence.
            foreach (var item in items)
            {
                string key = IDT.PrintVal(item.ID);
                if (key.StartsWith("G"))
                {
                    return key;
                }
            }
            return IDT.PrintVal(items.First().ID);
        }

        #endregion

        /// <summary>
        /// Converts items to identifier nodes in an array sized by Count, recursing through
        /// BuildIdentNode; null or empty input gives an empty array, which stops the recursion at
        /// leaves.
        /// </summary>
        private IEnumerable<IdentifierNode> BuildNodeColelction(IEnumerable<IStructureItem> items){
            if(items==null || !items.Any()){
                return new IdentifierNode[0];
            }
            var result=new IdentifierNode[items.Count()];

            int i=0;
            foreach(var item in items){
                result[i++]=BuildIdentNode(item);
            }

            return result;
        }

        private IdentifierNode BuildIdentNode(IStructureItem source){
            return new IdentNode(source.ID,BuildNodeColelction(source.Children));
        }

        /// <summary>
        /// Copies toc entries collected from pages under the question item, creating live children
        /// with page links and relevance expressions, then recurses into their children with the
        /// new or existing child as the parent. The parent's printed key, lowercased, names the
        /// gate variable in the expressions.
        /// </summary>
        private void BuildTocGate(IEnumerable<ITocItem> combined,ITocItem parent, int varients, TaxJurisdiction? relevance,ApplicantType parenttype){
            string strkey = IDT.PrintVal(parent.ID);
            string lowerkey=strkey.ToLower();
            
            var index=indexTocBuilder[strkey];

            foreach (ITocLive item in combined)
            {
                string itemkey= IDT.PrintVal(item.ID);
                // An entry already added under the parent, for an earlier applicant type or
                // jurisdiction, is reused rather than rebuilt; only its page link and its children
                // are handled again.
                var temptoc=parent.Children.FirstOrDefault(q=>IDT.Compare(q.ID,item.ID)) as ITocLive;

                var tocbuilder = indexTocBuilder[itemkey];

                IExpression gatexpression = null;
                if(parent.Type==TocType.EndOfGate){
                    var namePage = tocbuilder.Pages.FirstOrDefault(q=>q.Relevance.CheckApplicant(parenttype));
                    string pageTarget = namePage == null ? null : namePage.Page;
                    // Under an EndOfGate item, a SET page expression is added only when this
                    // applicant's page differs from the item's page and there is no existing child,
                    // or the existing child has no expressions yet.
                    if(pageTarget!=null && pageTarget!=item.Page){
                        if(temptoc==null || !temptoc.Expressions.Any()){
                            gatexpression = ExpressionFactory.CreateExpression(null,"SET(@.Page, '"+item.Page+"');",true);
                        }
                    }
                    // Both branches record the item's page as this applicant's page link on the
                    // item's toc builder.
                    tocbuilder.AddPageFor(parenttype,new PageLink(item.Page));
                }
                else{
                    tocbuilder.AddPageFor(parenttype,new PageLink(item.Page));
                }

                // A new live child combines the item's own expressions with the optional SET page
                // expression and the relevance expressions built from the item's Value.
                if (temptoc==null)
                {
                    var newexpressions=new List<IExpression>();
                    newexpressions.AddRange(item.Expressions);
                    if(gatexpression!=null){
                        newexpressions.Add(gatexpression);
                    }
                    #region Relevance
                    TaxJurisdiction? newrelevance=null;
                    // Value holds page names separated by ';', possibly with an RC or QC tag from
                    // RecursePages. Distinct non-blank tokens are collected, tags included, and
                    // the last tag seen sets the jurisdiction.
                    if(item.Value!=null){
                        var tempsplit=item.Value.Split(';');
                        var addedItems=new List<string>();
                        foreach(var str in tempsplit){
                            if(!string.IsNullOrWhiteSpace(str)){
                                if(str=="RC" || str=="QC"){
                                    newrelevance=(TaxJurisdiction)Enum.Parse(typeof(TaxJurisdiction),str);
                                }
                                if(!addedItems.Any(q=>q==str)){
                                    addedItems.Add(str);
                                }
                            }
                        }
                        
                        // When there are fewer distinct tokens than variants, relevance and
                        // visibility depend on the gate value. For example, a parent key printed
                        // as Q10, Value "P1;" and 2 variants give SET(@.IsRelevant, ($gate-q10 ==
                        // 'P1')); SET(@.IsVisible, ($gate-q10 == 'P1'));, where each further token
                        // adds an || test and a found tag adds a $prov test after the closing
                        // parenthesis.
                        if(addedItems.Count()<varients){
                            var texpression="SET(@.IsRelevant, ($gate-"+lowerkey+" == '"+addedItems.First()+"'";
                            var vexpression=" SET(@.IsVisible, ($gate-"+lowerkey+" == '"+addedItems.First()+"'";
                            foreach(var value in addedItems.Skip(1)){
                                texpression+=" || $gate-"+lowerkey+" == '"+value+"'";
                                vexpression+=" || $gate-"+lowerkey+" == '"+value+"'";
                            }
                            // A Quebec tag adds $prov == 1 and a rest-of-Canada tag adds $prov !=
                            // 1 after the closed gate test; with no tag, only the parenthesis is
                            // closed.
                            if(newrelevance==TaxJurisdiction.Quebec){
                                texpression+=") && $prov == 1";
                                vexpression+=") && $prov == 1";
                            }
                            else if(newrelevance==TaxJurisdiction.RestOfCanada){
                                texpression+=") && $prov != 1";
                                vexpression+=") && $prov != 1";
                            }
                            else{
                                texpression+=")";
                                vexpression+=")";
                            }
                            
                            texpression+=");";
                            vexpression+=");";

                            
                            newexpressions.Add(
                                    ExpressionFactory.CreateExpression(
                                            null,
                                            texpression+vexpression,
                                            true)
                                            );
                        }
                        else if(newrelevance!=null){
                            // When the tokens reach the variant count, only a found jurisdiction
                            // tag adds a condition, and it tests $prov alone; with no tag, no
                            // relevance expression is added.
                            if(newrelevance==TaxJurisdiction.Quebec){
                                newexpressions.Add(
                                    ExpressionFactory.CreateExpression(null, "SET(@.IsRelevant, $prov == 1); SET(@.IsVisible, $prov == 1);", true));
                            }
                            
                            if(newrelevance==TaxJurisdiction.RestOfCanada){
                                newexpressions.Add(
                                    ExpressionFactory.CreateExpression(null, "SET(@.IsRelevant, $prov != 1); SET(@.IsVisible, $prov != 1);", true));
                            }
                        }
                    }
                    #endregion
                    // The new child is a live copy of the item carrying the combined expressions;
                    // layouts without MaxOccurs default to one occurrence.
                    var newChild=TocFactory.CopyToLive(
                                                item,
                                                null,
                                                true,
                                                newexpressions);
                    
                    if(newChild.Type==TocType.Layout){
                        if(newChild.MaxOccurs==null){
                            newChild.MaxOccurs=1;
                        }
                    }

                    ((parent as ITocLive)).AddChild(newChild);
                    temptoc=newChild;
                }
                // Children are copied under the reused or new child with a variant count of 1 and
                // the same applicant type.
                if(item.Children.Any()){
                    BuildTocGate(item.Children,temptoc,1,relevance,parenttype);
                }
                
            }
        }

        /// <summary>
        /// Helper method for Interpreting the TOC, collections the variants into gates where appropriate.
        /// </summary>
        /// <param name="source">Collection</param>
        public static IEnumerable<ITocLive> InterpretToc (IDictionary<string, ITocIndexBuilder> tocIndex,
                                                            IDictionary<string, IPageIndexBuilder> pageIndex, 
                                                                IEnumerable<ITocItem> source)
        {
            // Copies the toc tree into live items recursively, merging entries with equal IDs at
            // each level, so the first copy wins and later duplicates only add children that are
            // missing.
            var list = new List<ITocLive> ();
            foreach (ITocLive item in source)
            {
                string strkey=IDT.PrintVal(item.ID);
                var indextoc = tocIndex[strkey];
                var newexpressions=new List<IExpression>();
                newexpressions.AddRange(item.Expressions);
                // When the toc builder has an AppendValue and the item has no method expression
                // whose first parameter targets the Append property, a SET(@.Value, path)
                // expression pointing at the append path is added.
                if(indextoc.AppendValue!=null){
                    if(!item.Expressions.Any(q=>q.GetPart is IExpressionMethod && 
                        ((q.GetPart as IExpressionMethod).GetParameters.First() as IExpressionObject).GetProperty==ExpressionProperty.Append))
                    {
                        var appendPath=IDT.PrintPath(indextoc.AppendValue);
                        // If the path ends in a Value identifier, its last ';' segment is dropped
                        // and replaced by a dotted value and Append suffix; for example, "A;B;C;"
                        // trims to "A;B;C", is cut at index 3 to "A;B", and then gains ".X.Append"
                        // for a value printed as X.
                        if(indextoc.AppendValue.GetPath.Last().Type==IdentifierType.Value)
                        {
                            appendPath=appendPath.Substring(0,appendPath.TrimEnd(';').LastIndexOf(';'));
                            appendPath+="."+IDT.Print(indextoc.AppendValue.GetPath.Last())+"."+ExpressionProperty.Append.ToString();
                        }

                        // EndOfGate items get a fixed prefix in front of the path.
                        if(item.Type==TocType.EndOfGate)
                            appendPath="#G35:K12002:E1;"+appendPath;
                        newexpressions.Add(
                                                ExpressionFactory.CreateExpression(
                                                    null,
                                                    "SET(@.Value, " + appendPath +")",
                                                    true));
                    }
                }

                // Live copies are made with the expressions built above; for a duplicate ID, the
                // first copy and its expressions are kept.
                var liveItem=list.FirstOrDefault(q=>IDT.Compare(q.ID,item.ID));

                if(liveItem==null){
                    liveItem=TocFactory.CopyToLive(item,null,false,newexpressions);
                    list.Add(liveItem);
                }

                // Question items are left without an occurrence limit.
                if(item.Type==TocType.Question){
                    liveItem.MaxOccurs=null;
                }
                
                // Children are interpreted first, and then each one whose ID is not already under
                // liveItem is added; every child key must exist in tocIndex, because the lookup
                // throws otherwise.
                if(item.Children.Any()){
                    foreach(var child in InterpretToc(tocIndex,pageIndex,item.Children)){
                        string tempchildkey=IDT.PrintVal(child.ID);

                        var childfind = liveItem.Children.FirstOrDefault(q=>IDT.Compare(q.ID,child.ID)) as ITocLive;
                        var childindex = tocIndex[tempchildkey];

                        if(childfind==null){
                            liveItem.AddChild(child);
                        }
                    }
                }
            }
            return list;
        }

        #endregion [Parse Wigl]
    }
}
