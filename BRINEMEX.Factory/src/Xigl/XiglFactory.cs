/*
 * Builds a library store for one tax type and year from XML sources on disk. BuildLibrary first
 * loads a TOC skeleton, a gate-label document and a pages document through getSources.
 * RecurseTocXml then turns the skeleton into a live TOC tree, filling indexTocBuilder and
 * nodeOccurs, and BuildGateXml expands each gate from the pages document. Next, AppendSourceFolder
 * walks the EN and FR folders and registers each XML file in indexPageBuilder. Finally, a blank
 * interview layout is generated per language for every top-level gate's first page, and all the
 * pieces are packed into a LibraryStore.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Collections.Generic;
using System.IO;
using BRINEMEX.Infrastructure;
using BRINEMEX.Factory.Builders;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory.Xigl
{
    public class XiglFactory : ITaxContext, ILibraryStoreFactory
    {
        #region [readonly & const & fields]

        /// <summary>
        /// Static, so one provider is shared by every instance; getSources uses it to read the
        /// three App_Data files.
        /// </summary>
        private static IXmlProvider xGetXml = new XmlProvider();

        /// <summary>
        /// Set once in the constructor; both values name the source files and are passed unchanged
        /// into the store.
        /// </summary>
        private TaxTypeEnum taxType;
        private short taxYear;
        /// <summary>
        /// Holds the last store returned by BuildLibrary; BuildPages reads its TOC, so it must run
        /// after a build.
        /// </summary>
        private LibraryStore store;
        /// <summary>
        /// Filled by getSources: RecurseTocXml walks this skeleton, falls back to gateXML for
        /// labels, and BuildGateXml finds gate contents in pageXML.
        /// </summary>
        private XElement tocXML;
        private XElement gateXML;
        private XElement pageXML;
        /// <summary>
        /// Keyed by page name (file name without extension) and by TOC node id; BuildLibrary
        /// recreates all three on every call before anything is added.
        /// </summary>
        private IDictionary<string, IPageIndexBuilder> indexPageBuilder;
        private IDictionary<string, ITocIndexBuilder> indexTocBuilder;
        private IDictionary<string, IResourceVariable> indexVarsBuilder;

        /// <summary>
        /// Format string whose {0} is a schema name, e.g. "TOC" gives SchemaRootPath combined with
        /// "TOC.xsd"; evaluated when the instance is created, so the config must already be loaded.
        /// </summary>
        private readonly string schemaRoot = Path.Combine(ConfigValues.Instance.SchemaRootPath, "{0}.xsd");

        /// <summary>
        /// Schema names meant to fill the {0} slot of schemaRoot.
        /// </summary>
        private const string schemaGLOBALS = "GLOBALS";
        private const string schemaTOC = "TOC";
        private const string schemaXIGL = "XIGL";
        /// <summary>
        /// Used both to build the App_Data file names and to pick page files in AppendSourceFolder,
        /// where the match is exact, so ".XML" files are skipped.
        /// </summary>
        private const string extXML = ".xml";
        private const string extQC = "-QC";
        private const string tocFile = "_toc";
        private const string globalFile = "_global";
        private const string setFile = "_set";
        private const string structureFile = "_structure";
        /// <summary>
        /// Static and shared by all instances: the last source file opened by AppendSourceFolder,
        /// which ValidationCallBack puts in front of its error message.
        /// </summary>
        private static string xmlpath = null;

        #endregion [readonly & const & fields]

        #region [constructor]

        /// <summary>
        /// Only stores the arguments; no file is read until BuildLibrary runs.
        /// </summary>
        public XiglFactory(TaxTypeEnum taxType, short taxYear)
        {
            this.taxType = taxType;
            this.taxYear = taxYear;
        }

        public TaxTypeEnum TaxMode => taxType;

        /// <summary>
        /// The short year is cast directly to TaxYear, so no range check happens here.
        /// </summary>
        public TaxYear Year => (TaxYear)(taxYear);

        /// <summary>
        /// This factory always reports language C as its own tax context; the language on the
        /// IFactoryContext is switched separately during the folder walk.
        /// </summary>
        public LanguageEnum Language { get { return LanguageEnum.C; } }

        #endregion [constructor]

        public ILibraryStore BuildLibrary(IFactoryContext context)
        {
            getSources();

            // Setup our starting contexts
            if (context == null)
            {
                // With no context supplied, keywords are loaded using this factory as the tax
                // context and registered with IDT, so the later IDT calls in this method see the
                // same dictionary.
                IGlobalKeywordDictionary globals = KeywordDictionaryFactory.LoadAll(this);

                context = new FactoryContext(
                    globals,
                    new StructureLive(null, null, null, null, null, null, null));
                IDT.SetKeywordDictionary(globals);
            }

            // These must be recreated before RecurseTocXml, which adds to indexTocBuilder, and
            // before AppendSourceFolder, which adds to indexPageBuilder.
            indexPageBuilder = new Dictionary<string, IPageIndexBuilder>();
            indexTocBuilder = new Dictionary<string, ITocIndexBuilder>();
            indexVarsBuilder = new Dictionary<string, IResourceVariable>();
            List<IGlobalItem> globals2 = new List<IGlobalItem>();

            // A header node acting as the root; its Children become the store's TOC.
            ITocLive toc = new TocLive(null, TocType.Header, 0, null, null, null);
            RecurseTocXml(toc, tocXML);
            IStructureLive structure = context.Structure;
            // The structure is passed by reference, and structure.Children is read later when the
            // store is created.
            StructureBuilder sb = new StructureBuilder(ref structure);
            string path = Path.Combine(ConfigValues.Instance.RootPath, "EN");
            // The context language is set before each folder, English first, then French; both
            // passes share indexPageBuilder, so a file with the same name in each folder maps to
            // one PageIndexBuilder.
            context.Language = LanguageEnum.E;
            AppendSourceFolder(sb, path, globals2, toc, context);
            string pathfr = Path.Combine(ConfigValues.Instance.RootPath, "FR");
            context.Language = LanguageEnum.F;
            AppendSourceFolder(sb, pathfr, globals2, toc, context);

            // For each top-level gate, the TOC index is looked up by node id and its first page
            // link picks the page index; this needs the gate to carry a pageId and a source file
            // of that name, otherwise First or the dictionary lookup throws.
            foreach (ITocItem set in toc.Children.Where(q => q.Type == TocType.Gate))
            {
                ITocIndexBuilder indexBuilder = indexTocBuilder[(string)(IDT.GetVal(set.ID, PartKey.ID))];
                IPageIndexBuilder pageIndexBuilder = indexPageBuilder[indexBuilder.Pages.First().Page];

                // Language C is skipped, so one layout is built for each other LanguageEnum value.
                foreach (LanguageEnum language in Enum.GetValues(typeof(LanguageEnum)))
                {
                    if (language == LanguageEnum.C)
                        continue;

                    // The manual blank build process
                    InterviewBuilder intBuilder = new InterviewBuilder();
                    // Two nested sections are opened here and closed in reverse order after the
                    // loop.
                    intBuilder.OpenSection();
                    intBuilder.OpenSection(IDT.Parse("#K9901"));

                    // Each child of the gate becomes one fieldset with a label and tooltip in the
                    // current language when the index has them, and one input whose description is
                    // the child's node id.
                    foreach (ITocItem item in set.Children)
                    {
                        string key_id = (string)IDT.GetVal(item.ID, PartKey.ID);
                        var itemIndex = indexTocBuilder[key_id];
                        intBuilder.OpenFieldset();
                        if (itemIndex.Labels.ContainsKey(language))
                        {
                            intBuilder.AddLabel(itemIndex.Labels[language]);
                        }
                        if (itemIndex.Tooltips.ContainsKey(language))
                        {
                            intBuilder.AddTooltip(itemIndex.Tooltips[language]);
                        }
                        intBuilder.AddInput(1, (ushort)0);
                        intBuilder.FieldInput.Type = InputType.Custom_A;
                        intBuilder.FieldInput.Description = key_id;
                        intBuilder.CloseFieldset();
                    }
                    intBuilder.CloseSection();
                    intBuilder.CloseSection();

                    // The finished layout replaces any layout already stored for this language on
                    // the gate's page.
                    pageIndexBuilder.Layouts[language] = intBuilder.Complete();
                }
            }

            // Globals, TOC, structure and the page and TOC indexes go through the read-only
            // factory helpers; the variable index is passed as is and gets no entries in this
            // method.
            store = new LibraryStore(
                taxType,
                taxYear,
                GlobalFactory.ReadOnlyGlobals(globals2),
                TocFactory.ReadonlyCollection(toc.Children),
                StructureFactory.ReadonlyCollection(structure.Children),
                TocFactory.ReadonlyPageIndex(indexPageBuilder),
                TocFactory.ReadonlyTocIndex(indexTocBuilder),
                indexVarsBuilder,
                Enumerable.Empty<Identifier>());

            // The same instance is also kept in the store field for BuildPages.
            return store;
        }

        #region [ XML Based...whatever this is. ]
        /// <summary>
        /// Each source is "&lt;prefix&gt;_&lt;TaxType&gt;.xml" under RootPath\App_Data; for a tax
        /// type named X, the skeleton is "tocSkeleton_X.xml". The request object only carries type
        /// and year for these names.
        /// </summary>
        private void getSources()
        {
            DataRequest request = new DataRequest();

            // Get skelatal data for TOC
            request.TaxType = taxType;
            request.TaxYear = taxYear;
            request.Language = LanguageEnum.C;

            string root_path = ConfigValues.Instance.RootPath;
            string tocSource = "tocSkeleton_" + request.TaxType.ToString() + extXML;
            this.tocXML = xGetXml.XmlElem(Path.Combine(root_path, @"App_Data\" + tocSource), false, false, "UTF-8");

            string tocGate = "tocGates_" + request.TaxType.ToString() + extXML;
            this.gateXML = xGetXml.XmlElem(Path.Combine(root_path, @"App_Data\" + tocGate), false, false, "UTF-8");

            string pages = "pages_" + request.TaxType.ToString() + extXML;
            this.pageXML = xGetXml.XmlElem(Path.Combine(root_path, @"App_Data\" + pages), false, false, "UTF-8");
        }

        /// <summary>
        /// Each child element of xml becomes one TocLive under parent. Gate children recurse
        /// through BuildGateXml, so the tree grows depth-first.
        /// </summary>
        private void RecurseTocXml(ITocLive parent, XElement xml)
        {
            foreach (XElement element in xml.Elements())
            {
                string id = null;
                string pageId = null;
                string uri = null;
                foreach (XAttribute attrib in element.Attributes())
                {
                    switch (attrib.Name.ToString())
                    {
                        case "pageId":
                            pageId = attrib.Value;
                            break;
                        case "nodeId":
                            id = attrib.Value;
                            break;
                        case "URI":
                            uri = attrib.Value;
                            break;
                        default:
                            break;
                    }
                }

                // The id falls back from nodeId to pageId and then to URI with backslashes turned
                // into underscores, e.g. URI "a\b" gives "a_b"; an id that is still empty throws
                // XiglParseException.
                if (id == null)
                {
                    id = pageId ?? uri.Replace("\\", "_");
                }

                if (String.IsNullOrEmpty(id)) throw new XiglParseException();

                ITocIndexBuilder indexBuilder = null;
                // A repeated id reuses its builder, so page links and labels from every occurrence
                // add up under one entry.
                if (indexTocBuilder.ContainsKey(id))
                {
                    indexBuilder = indexTocBuilder[id];
                }
                else
                {
                    indexBuilder = new TocIndexBuilder(id);
                    indexTocBuilder.Add(id, indexBuilder);
                }

                if (!String.IsNullOrEmpty(pageId))
                {
                    indexBuilder.AddPage(new PageLink(pageId));
                }

                // Labels come from the element's own label/text children, keyed by their lang
                // attribute; without a label element they are taken from the gateXML gate whose
                // nodeId equals this element's pageId.
                if (element.Element("label") != null)
                {
                    foreach (XElement label in element.Element("label").Elements("text"))
                    {
                        LanguageEnum lang = XiglHelpers.GetLanguage(XmlFormatter.StringValue(label.Attribute("lang")));
                        indexBuilder.AddLabel(lang, label.Value);
                    }
                }
                else
                {
                    XElement gate = gateXML.Elements("gate").FirstOrDefault(q => XmlFormatter.StringValue(q.Attribute("nodeId")) == pageId);
                    if (gate != null && gate.Element("label") != null)
                    {
                        foreach (XElement label in gate.Element("label").Elements("text"))
                        {
                            LanguageEnum lang = XiglHelpers.GetLanguage(XmlFormatter.StringValue(label.Attribute("lang")));
                            indexBuilder.AddLabel(lang, label.Value);
                        }
                    }
                }

                String relevance = XmlFormatter.StringValue(element.Attribute("relevanceTest"));
                bool? required = XmlFormatter.BooleanValue(element.Attribute("isRequired"));
                short? maxOccurs = XmlFormatter.ShortValue(element.Attribute("maxOccurs"));

                // The element name picks the TOC type; any name not listed stays Data.
                TocType type = TocType.Data;
                switch (element.Name.ToString())
                {
                    case "tocData":
                    case "tocDataN":
                        type = TocType.Data;
                        break;

                    case "tocGate":
                        type = TocType.Gate;
                        break;

                    case "tocSet":
                        type = TocType.Set;
                        break;

                    case "tocLink":
                        type = TocType.Link;
                        break;

                    default:
                        break;
                }

                TocLive item = new TocLive(id: IDT.FromSingle(IdentifierType.ReferenceDictionary, PartType.Fact, PartKey.ID, id, maxOccurs.HasValue ? (short?)0 : default(short?)), type: type, index: 0, maxOccurs: maxOccurs);

                // Only the first maxOccurs seen for an id is kept; AppendSourceFolder later looks
                // this map up by page name.
                if (maxOccurs.HasValue && !nodeOccurs.ContainsKey(id))
                {
                    nodeOccurs.Add(id, maxOccurs);
                }

                // Gates are filled with their children before being attached to the parent.
                if (item.Type == TocType.Gate)
                    BuildGateXml(item);
                parent.AddChild(item);
            }
        }

        /// <summary>
        /// Unlike the three indexes, this map is not cleared by BuildLibrary, so entries from an
        /// earlier build stay.
        /// </summary>
        private Dictionary<string, short?> nodeOccurs = new Dictionary<string, short?>();

        private Dictionary<string, XElement> articleCollection = new Dictionary<string, XElement>();

        /// <summary>
        /// Finds the tocGate element in pageXML with the same nodeId as the gate's id and recurses
        /// into it; a gate with no match throws.
        /// </summary>
        private void BuildGateXml(TocLive parent)
        {
            string nodeID = (string)(IDT.GetVal(parent.ID, PartKey.ID));
            XElement node = pageXML.Elements("tocGate").FirstOrDefault(q => XmlFormatter.StringValue(q.Attribute("nodeId")) == nodeID);
            if (node == null) throw new Exception("Gate parse expection: " + nodeID);
            RecurseTocXml(parent, node);
        }

        private void BuildPageXml(XElement xml)
        {
        }

        private int repeatablePageCount = 0;
        private ValidationEventHandler XmlEventHandler = new ValidationEventHandler(ValidationCallBack);

        /// <summary>
        /// Warnings only go to the console; any other severity throws XmlSchemaException with the
        /// current xmlpath in front, e.g. "...\EN\page.xml:message".
        /// </summary>
        private static void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Warning)
                Console.WriteLine("\tWarning: Matching schema not found.  No validation " +
                     "occurred." + args.Message);
            else
                throw new XmlSchemaException(xmlpath + ":" + args.Message);
        }
        #endregion [ XML Based...whatever this is. ]

        /// <summary>
        /// A null toc is allowed only for folders whose path contains "_xigl"; a missing folder
        /// throws. Files are read in name order, then each subfolder is walked recursively with the
        /// TOC child matching its name.
        /// </summary>
        private void AppendSourceFolder(StructureBuilder structure, string folder, List<IGlobalItem> globals, ITocLive toc, IFactoryContext context)
        {
            Identifier id = null;
            if (toc == null)
            {
                if (!folder.Contains("_xigl"))
                {
                    throw new Exception("No toc item found for folder: " + folder);
                }
            }

            if (!Directory.Exists(folder))
            {
                throw new Exception("Specified directory does not exist: " + folder);
            }

            DirectoryInfo d = new DirectoryInfo(folder);

            foreach (FileSystemInfo f in d.GetFileSystemInfos().OrderBy(q => q.Name))
            {
                if (f.Attributes != FileAttributes.Directory && f.Extension == extXML)
                {
                    // The page id is the file name without its last extension, and the same key is
                    // used for the gate lookup in BuildLibrary.
                    string pageID = NameString(f.Name);
                    context.PageName = pageID;
                    string x = Path.Combine(folder, f.Name);
                    // Recorded before parsing so validation errors can name this file.
                    xmlpath = x;
                    var xml = XmlFormatter.CleanXml(File.ReadAllText(x));

                    IPageIndexBuilder pageIndex = new PageIndexBuilder();
                    if (indexPageBuilder.ContainsKey(pageID))
                    {
                        pageIndex = indexPageBuilder[pageID];
                    }
                    else
                    {
                        pageIndex = new PageIndexBuilder();
                        indexPageBuilder.Add(pageID, pageIndex);
                    }

                    XDocument document = XDocument.Load(x);
                    if (document.Root.Elements().Any() && document.Root.Elements().First().Elements().Any())
                    {
                        short? occurs = nodeOccurs.ContainsKey(pageID) ? nodeOccurs[pageID] : default(short?);
                        if (occurs.HasValue)
                        {
                            repeatablePageCount += 1;
                        }
                        throw new NotImplementedException("Legacy XIGL parser only works in DEBUG");

                    }
                }
            }

            // After this folder's files, the language is reset to C, so nested folders are walked
            // with C instead of the EN or FR value set by BuildLibrary.
            context.Language = LanguageEnum.C;

            foreach (string s in Directory.GetDirectories(folder))
            {
                // The subfolder name, e.g. "T1" from "...\EN\T1", is matched against TOC children
                // through the identifier "@T1"; with no match, the recursion gets a null toc.
                string node = NameString(s);
                AppendSourceFolder(
                    structure: structure,
                    folder: s,
                    globals: globals,
                    toc: toc == null
                        ? null
                        : (toc.Children.FirstOrDefault(n => IDT.CompareParts(n.ID, IDT.Parse("@" + node))) as ITocLive),
                    context);
            }

            context.CloseGroup(id);
        }

        /// <summary>
        /// Separators are normalized, the last path segment is taken and its last extension
        /// dropped, e.g. "C:\a\b.page.xml" gives "b.page"; a name without a dot comes back
        /// unchanged, and a trailing slash gives an empty string.
        /// </summary>
        private string NameString(string input)
        {
            string x = input.Replace("\\", "/");
            x = x.Substring(x.LastIndexOf('/') + 1);
            int pos = x.LastIndexOf('.');
            if (pos >= 0)
            {
                return x.Substring(0, pos);
            }
            return x;
        }

        /// <summary>
        /// Depends on store, so it can only run after BuildLibrary.
        /// </summary>
        private void BuildPages()
        {
            RecursePages(store.AllToc);
        }

        private void RecursePages(IEnumerable<ITocItem> collection)
        {
        }

        private void AppendDataItems(
            object obj,
            IStructureItem parentStructure,
            ILayoutArea parentLayout,
            short? maxOccurs = null)
        {
        }
    }
}
