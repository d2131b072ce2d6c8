/*
 * Builds a read-only library store for one tax mode and year by merging content read from an XML
 * folder tree with structure, TOC and pages generated from a keyword dictionary. BuildLibrary
 * loads the keywords and walks the XIGL folder through RecurseFolders, which fills the reference
 * globals, TOC and structure, the context resources and the shared page index. It then generates
 * structure with CreateStructure, which borrows rules and expressions from the reference
 * structure, and generates TOC nodes and pages with CreateTocAndPages. Finally it merges reference
 * globals and TOC entries. The dictionaries indexTocBuilder, pageIndex and varsIndex are instance
 * state shared by every step and handed to the resulting LibraryStore. The support helpers turn
 * keyword definitions into identifiers, input rules, options and visibility expressions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using BRINEMEX.Factory.Builders;
using BRINEMEX.Factory.Helpers;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory.Source.Vrgl
{
    /// <summary>
    /// Factory to create a live library from XIGL but also incorporating VRGL.
    /// </summary>
    internal class VrFactory : ITaxContext, ILibraryStoreFactory
    {
        /// <summary>
        /// Set only by the constructor. It selects which bit layout relevantJurisdictions reads,
        /// and whether IsKeywordRequired also applies its fixed Personal keyword list.
        /// </summary>
        public TaxTypeEnum TaxMode { get; private set; }

        /// <summary>
        /// Cast from the constructor's short. SetRule uses it to compute date ranges, and
        /// BuildLibrary casts it back to Int16 for the LibraryStore.
        /// </summary>
        public TaxYear Year { get; private set; }

        /// <summary>
        /// Always None. Language-specific parsing is driven through context.Language inside
        /// RecurseFolders instead of through this property.
        /// </summary>
        public LanguageEnum Language { get { return LanguageEnum.None; } }

        /// <summary>
        /// These schema names are each substituted into schemaRoot to locate the matching XSD file.
        /// </summary>
        private const string schemaResource = @"Resource";

        private const string schemaGLOBALS = "GLOBALS";
        private const string schemaTOC = "TOC";
        private const string schemaXIGL = "XIGL";
        /// <summary>
        /// Composite format string built once per instance from configuration. For example,
        /// formatting it with "XIGL" yields the path of XIGL.xsd under SchemaRootPath.
        /// </summary>
        private readonly string schemaRoot = Path.Combine(ConfigValues.Instance.SchemaRootPath, "{0}.xsd");

        /// <summary>
        /// RecurseFolders compares this against FileSystemInfo.Extension with ordinary string
        /// equality, so only lower-case ".xml" files are parsed.
        /// </summary>
        private const string extXML = ".xml";
        private const string extQC = "-QC";

        // Special name for resource files
        private const string resourceFile = "_resource";

        // Special name for the TOC
        private const string tocFile = "_toc";

        // Special name for Globals file
        private const string globalFile = "_global";

        // _set is an arbitrary name
        private const string setFile = "_set";

        // Special name for Structure file
        private const string structureFile = "_structure";

        /// <summary>
        /// Filled only while RecurseFolders walks the XML folders. CreateStructure and AppendGroup
        /// later look up the reference structure by field part, CreateTocAndPages reads expressions
        /// from the reference TOC, and BuildLibrary merges both into the final output.
        /// </summary>
        private List<IGlobalItem> referenceGlobals;
        private ITocLive referenceToc;
        private StructureLive referenceStructure;

        /// <summary>
        /// Populated by TocParser during the folder walk and by the TocBuilder during generation.
        /// BuildLibrary links each entry to the page with the same key in pageIndex and passes the
        /// whole dictionary to the store.
        /// </summary>
        private IDictionary<string, ITocIndexBuilder> indexTocBuilder = new Dictionary<string, ITocIndexBuilder>();
        /// <summary>
        /// Keyed by page name. Depending on the step, the name is an XML file name without its
        /// extension, a section ID string, or a field value from AppendPage, and all of these share
        /// one namespace.
        /// </summary>
        private IDictionary<string, IPageIndex> pageIndex = new Dictionary<string, IPageIndex>();
        /// <summary>
        /// Passed to the LibraryStore as it stands; nothing in this class adds entries to it.
        /// </summary>
        private IDictionary<string, IResourceVariable> varsIndex = new Dictionary<string, IResourceVariable>();

        /// <summary>
        /// One schema set per XML file kind. Each set is loaded in the constructor and chosen in
        /// RecurseFolders by the file name prefix.
        /// </summary>
        private readonly XmlSchemaSet resourceSchema = new XmlSchemaSet();
        private readonly XmlSchemaSet globalSchema = new XmlSchemaSet();
        private readonly XmlSchemaSet tocSchema = new XmlSchemaSet();
        private readonly XmlSchemaSet xiglSchema = new XmlSchemaSet();

        /// <summary>
        /// Static, so every instance shares it. RecurseFolders sets it before loading each file so
        /// that the static ValidationCallBack can prefix its error messages with the file path.
        /// </summary>
        private static string xmlpath;

        /// <summary>
        /// Passed to every XDocument.Validate call so that schema warnings and errors are routed to
        /// ValidationCallBack.
        /// </summary>
        private ValidationEventHandler XmlEventHandler = new ValidationEventHandler(ValidationCallBack);

        public VrFactory(TaxTypeEnum taxType, Int16 taxYear)
        {
            this.TaxMode = taxType;
            // The short year is cast to the TaxYear type. Later arithmetic such as (int)Year + 1
            // relies on this cast back to an integer.
            this.Year = (TaxYear)taxYear;

            // Passing null as the target namespace makes XmlSchemaSet use each schema's own
            // targetNamespace. The XSD files are read here, at construction, rather than when the
            // library is built.
            this.resourceSchema.Add(null, string.Format(this.schemaRoot, schemaResource));
            this.globalSchema.Add(null, string.Format(this.schemaRoot, schemaGLOBALS));
            this.tocSchema.Add(null, string.Format(this.schemaRoot, schemaTOC));
            this.xiglSchema.Add(null, string.Format(this.schemaRoot, schemaXIGL));
        }

        /// <summary>
        /// Create the resource of pages for the return.
        /// </summary>
        /// <returns>ILibraryStore (interface to retrieve pages from)</returns>
        public ILibraryStore BuildLibrary(IFactoryContext context)
        {
            // Stays null, and is returned as null, when KeywordDictionaryFactory yields no
            // dictionary.
            ILibraryStore library = null;

            // Passes this factory as the ITaxContext, so the loader receives TaxMode, Year and a
            // Language of None.
            var keys = KeywordDictionaryFactory.LoadAll(this);
            if (keys != null)
            {
                // Registered before the folder walk and the generation steps, both of which call
                // IDT helpers.
                IDT.SetKeywordDictionary(keys);

                // The reference collections are replaced on every call. pageIndex, indexTocBuilder
                // and varsIndex are not replaced, so a second call keeps adding to them.
                this.referenceGlobals = new List<IGlobalItem>();
                this.referenceToc = new TocLive();
                this.referenceStructure = new StructureLive();

                // Walks the XIGL folder under RootPath, starting from the fresh reference TOC and
                // structure.
                RecurseFolders(Path.Combine(ConfigValues.Instance.RootPath, schemaXIGL), this.referenceGlobals,
                    this.referenceToc, this.referenceStructure, context);

                // Runs after every XML file is parsed, so each TOC index builder whose key names a
                // parsed page gets all of its pages linked to that page's identifiers. Pages is
                // copied with ToArray so the loop does not depend on AssociatePage leaving the
                // live collection unchanged.
                foreach (var indexBuilder in this.indexTocBuilder)
                {
                    foreach (var node in indexBuilder.Value.Pages.ToArray())
                    {
                        if (this.pageIndex.ContainsKey(indexBuilder.Key))
                        {
                            indexBuilder.Value.AssociatePage(node, this.pageIndex[indexBuilder.Key].Identifiers);
                        }
                    }
                }

                // These generated collections are kept separate from the reference ones, and
                // reference entries are merged into them afterwards.
                var globals = new List<IGlobalItem>();
                var toc = new TocLive();
                // Builds the top-level structure from the keyword dictionary. Along the way it
                // reads referenceStructure, which must already be filled by the folder walk.
                var structure = new StructureLive(_children: CreateStructure(keys));

                // For each StructureKey value that no generated top-level item carries as its
                // Structure part, adds an empty placeholder. The placeholder's relevance is built
                // from StructureType.Relevancy and excludes the default StructureType.
                foreach (StructureKey key in Enum.GetValues(typeof(StructureKey)))
                {
                    if (!structure.Children.Any(q => q.ID.CompareIdentPart(PartKey.Structure, (int)key)))
                    {
                        var relevance = RelevanceBuilder.AddEnum(StructureType.Relevancy);
                        RelevanceBuilder.NotStructures(relevance, new[] { default(StructureType) });

                        structure.AddChild(new StructureItem(
                            IDT.FromSingle(IdentifierType.Structure, PartType.Field, PartKey.Structure, (int)key),
                            null, relevance,
                            Enumerable.Empty<IStructureItem>()));
                    }
                }

                // Always appends a top-level node whose Source type is "form", with no values,
                // expressions or children.
                structure.AddChild(new StructureItem(
                            IDT.FromSingle(IdentifierType.Structure, PartType.Type, PartKey.Source, "form"),
                            null, null, Enumerable.Empty<IStructureItem>()));

                // Generated pages are added to the same pageIndex that already holds the XML
                // pages. A section ID or field name equal to an existing page name makes
                // Dictionary.Add throw there.
                CreateTocAndPages(keys, structure.Children, new TocBuilder(this.indexTocBuilder, toc), this.pageIndex, context);

                // The hard-coded globals come first, followed by the non-null reference globals.
                // No de-duplication by name is done between the two.
                globals.AddRange(BuildGlobals());

                foreach (var global in this.referenceGlobals)
                {
                    if (global != null)
                    {
                        globals.Add(global);
                    }
                }

                // A reference top-level TOC entry is added only when no generated top-level entry
                // has an equal ID, so the generated entry wins on a clash.
                foreach (var refTocItem in this.referenceToc.Children)
                {
                    if (!toc.Children.Any(q => q.ID.Compare(refTocItem.ID)))
                    {
                        toc.AddChild(refTocItem);
                    }
                }

                // Globals, TOC and structure are wrapped as read-only collections, while the page
                // and variable dictionaries are passed as they are. The keyword dictionary is
                // attached to the store as well.
                library = new LibraryStore(this.TaxMode, (Int16)this.Year, GlobalFactory.ReadOnlyGlobals(globals),
                                           TocFactory.ReadonlyCollection(toc.Children),
                                           StructureFactory.ReadonlyCollection(structure.Children),
                                           this.pageIndex, TocFactory.ReadonlyTocIndex(this.indexTocBuilder),
                                           this.varsIndex, Enumerable.Empty<Identifier>())
                                           { KeywordDictionary = keys };
            }

            return library;
        }

        /// <summary>
        /// Depth-first walk. All .xml files in a folder are handled in name order before its
        /// subfolders are visited. The file name prefix decides whether a file holds resources,
        /// TOC, globals, structure or a page. globals and structure are the same objects at every
        /// depth, while toc narrows to the matching child node as the walk descends.
        /// </summary>
        private void RecurseFolders(string folder, List<IGlobalItem> globals, ITocLive toc, IStructureLive structure, IFactoryContext context)
        {
            // A missing folder is reported through ExceptionReporter with code 1 and the false
            // flag.
            if (!Directory.Exists(folder))
            {
                ExceptionReporter.ReportException(1, new Exception("Specified directory does not exist: " + folder), false);
            }

            XDocument xml = null;
            DirectoryInfo searchFolder = new DirectoryInfo(folder);
            // Sorting by name makes the processing order within one folder repeatable, which
            // matters because duplicate resource keys and page names keep the first occurrence.
            foreach (var item in searchFolder.GetFileSystemInfos().OrderBy(q => q.Name))
            {
                if (item.Attributes != FileAttributes.Directory && item.Extension == extXML)
                {
                    // Drops the path and the last extension. For example, "_toc_main.xml" becomes
                    // "_toc_main", which then matches the _toc prefix.
                    string itemName = NameString(item.Name);
                    // Parsers called below read the current page name from the shared context.
                    context.PageName = itemName;
                    string xPath = Path.Combine(folder, item.Name);
                    // Recorded before loading so that both the load error message and any later
                    // schema error name this file.
                    xmlpath = xPath;

                    // A malformed file is reported with code 1 and the false flag, and xml is
                    // reset to null.
                    try
                    {
                        xml = XDocument.Load(xPath);
                    }
                    catch
                    {
                        xml = null;
                        ExceptionReporter.ReportException(1,
                                                          new XmlException("The xml file " + xmlpath + " is improperly formatted."), false);
                    }

                    // The prefixes are tested in a fixed order: resource, TOC, global, structure,
                    // and finally page. Because these are prefix tests, a name such as "_tocextra"
                    // is still treated as a TOC file.
                    if (itemName.StartsWith(resourceFile))
                    {
                        // Resource files are schema-checked and their items are added to the
                        // shared context.Resources. A repeated key is reported with code 5, and
                        // the first occurrence is kept.
                        xml.Validate(this.resourceSchema, XmlEventHandler);
                        foreach (var resource in ResourceParser.BuildResources(xml.Root))
                        {
                            if (context.Resources.ContainsKey(resource.Key))
                            {
                                ExceptionReporter.ReportException(5, new XiglParseException("The resource key has already been used: " + resource.Key), false);
                            }
                            else
                            {
                                context.Resources.Add(resource.Key, resource);
                            }
                        }
                    }
                    else if (itemName.StartsWith(tocFile))
                    {
                        // Parses into the toc node given for this folder level: the reference TOC
                        // root at the top, or the child matched to this subfolder deeper down.
                        xml.Validate(this.tocSchema, XmlEventHandler);
                        TocParser.RecurseTocXml(this.indexTocBuilder, toc, xml.Root);
                    }
                    else if (itemName.StartsWith(globalFile))
                    {
                        // Schema-checked global items are appended to the shared reference globals
                        // list.
                        xml.Validate(this.globalSchema, XmlEventHandler);
                        globals.AddRange(GlobalParser.BuildGlobals(xml.Root));
                    }
                    else if (itemName.StartsWith(structureFile))
                    {
                        // Structure files are not schema-validated. Their top-level nodes are
                        // appended to the single reference structure shared by every folder depth.
                        var nodes = StructureParser.BuildStructure(xml.Root);
                        var setStructure = structure;
                        if (setStructure == null)
                        {
                            // A null structure is reported with code 2 and the false flag.
                            ExceptionReporter.ReportException(2, new XiglParseException("Unable to edit the structure collection to append data items in: " + folder), false);
                        }

                        foreach (var node in nodes)
                        {
                            setStructure.AddChild(node);
                        }
                    }
                    else // Page
                    {
                        // Page names are unique by file name alone, across all folders. A repeat
                        // is reported with code 3 and the true flag, and that file is skipped.
                        if (this.pageIndex.ContainsKey(itemName))
                        {
                            ExceptionReporter.ReportException(3, new XiglParseException("A page already exists with id: " + itemName), true);
                        }
                        else
                        {
                            xml.Validate(this.xiglSchema, XmlEventHandler);

                            // The same XML root is parsed once for each LanguageEnum value except
                            // None, with context.Language switched before each parse so the parser
                            // produces that language's layout.
                            var allLayout = new Dictionary<LanguageEnum, ILayoutSection>();
                            foreach (var language in Enum.GetValues(typeof(LanguageEnum)))
                            {
                                if (language is LanguageEnum && (LanguageEnum)language != LanguageEnum.None)
                                {
                                    context.Language = (LanguageEnum)language;
                                    var layout = XiglParser.CreatePage(xml.Root, context);
                                    allLayout.Add((LanguageEnum)language, layout);
                                }
                            }

                            // Identifiers are collected only from the first language's layout. The
                            // page is stored under its file name for BuildLibrary's TOC linking.
                            var newPage = new PageIndex(this.AppendIdentifiers(allLayout.Values.First().Layouts), allLayout);
                            this.pageIndex.Add(itemName, newPage);
                        }
                    }
                }
            }

            // Resetting the language here means subfolder parsing and later generation start from
            // None, not from the last language used in the loop above.
            context.Language = LanguageEnum.None;

            // Each subfolder receives the child of the current toc whose ID matches "@" plus the
            // folder name. For example, a subfolder named "income" is matched against
            // IDT.Parse("@income"), and null is passed when no child matches.
            foreach (var subFolder in Directory.GetDirectories(folder))
            {
                string subFolderName = NameString(subFolder);
                RecurseFolders(subFolder, globals, toc == null ? null : toc.Children.FirstOrDefault(q => q.ID.CompareParts(IDT.Parse("@" + subFolderName))) as ITocLive, structure, context);
            }
        }

        /// <summary>
        /// Normalises backslashes to forward slashes, keeps the text after the last slash, and
        /// drops everything from the last dot. For example, "C:\a\b.c.xml" gives "b.c", and
        /// "dir/name" gives "name". It serves both bare file names and full subfolder paths.
        /// </summary>
        private string NameString(string input)
        {
            var cleanInput = input.Replace(@"\", "/");
            var fileName = cleanInput.Substring(cleanInput.LastIndexOf('/') + 1);
            var fileIndex = fileName.LastIndexOf('.');
            if (fileIndex >= 0)
            {
                return fileName.Substring(0, fileIndex);
            }

            return fileName;
        }

        /// <summary>
        /// Static because it is wrapped in a delegate at field initialisation. Warnings are
        /// reported with code 3 and the true flag. Errors are reported with code 1 and the false
        /// flag, prefixed by the file path held in xmlpath.
        /// </summary>
        private static void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Warning)
            {
                ExceptionReporter.ReportException(3, new XmlException("Warning: Matching schema not found.  No validation occurred." + args.Message), true);
            }
            else
            {
                ExceptionReporter.ReportException(1, new XmlSchemaException(xmlpath + ":" + args.Message), false);
            }
        }

        #region Globals

        /// <summary>
        /// Fixed set of globals added ahead of any read from _global files. Each entry gives a
        /// name, optionally value text, a shared flag and a ValType. Entries built with the name
        /// only take the GlobalLive constructor defaults.
        /// </summary>
        private IEnumerable<IGlobalLive> BuildGlobals()
        {
            var build = new List<IGlobalLive>();
            build.Add(new GlobalLive("calc", "false", true, ValType.Bool));
            build.Add(new GlobalLive("mode", "2", false, ValType.Text));
            build.Add(new GlobalLive("cc", "1", false, ValType.Integer));
            build.Add(new GlobalLive("prov", "1", false, ValType.Integer));
            build.Add(new GlobalLive("name"));
            build.Add(new GlobalLive("identifier"));
            build.Add(new GlobalLive("date"));
            build.Add(new GlobalLive("app", shared: true, type: ValType.Integer));
            build.Add(new GlobalLive("lic", shared: true, type: ValType.Integer));
            build.Add(new GlobalLive("lang", shared: true, type: ValType.Integer));
            build.Add(new GlobalLive("ver", shared: true, type: ValType.Integer));
            build.Add(new GlobalLive("nf_ok", "true", shared: true, type: ValType.Bool));
            build.Add(new GlobalLive("debug", "true", shared: true, type: ValType.Bool));
            build.Add(new GlobalLive("online", "true", shared: true, type: ValType.Bool));
            build.Add(new GlobalLive("systime", shared: true, type: ValType.Date));
            build.Add(new GlobalLive("carried", "false", true, ValType.Bool));

            return build;
        }

        #endregion Globals

        #region Read Dictionary

        /// <summary>
        /// Recurse a keyword dictionary to create the structure, toc and page nodes.
        /// </summary>
        /// <remarks>While useful, this is not the preferred way to create the library because the keywords lack the
        /// custom BRINEMEX ordering and information it would take too long to append that information in code during factory creation.</remarks>
        private void RecurseKeywordDictionary(IKeywordDictionary dictionary, IStructureLive structure,
            TocBuilder tocBuilderEN, TocBuilder tocBuilderFR, IDictionary<string, IPageIndex> pageIndex)
        {
            // For each section, this groups consecutive keywords by group ID and builds both an
            // interview layout and a detached structure. It registers the page under the section
            // ID, adds matching page nodes to the English and French TOC builders, and finally
            // appends the detached structure into structure.
            if (dictionary != null && structure != null && tocBuilderEN != null && pageIndex != null)
            {
                foreach (var section in dictionary.Sections)
                {
                    // Get the French section
                    var sectionFR = (dictionary as IGlobalKeywordDictionary)[LanguageEnum.FRA].Sections.FirstOrDefault(s => s.SectionID == section.SectionID);

                    // Create the section structure and layout/interview pages
                    var page = section.SectionID.ToString();
                    // The InterviewBuilder and the detached StructureBuilder are opened and closed
                    // in step, so each keyword's fieldset and structure node nest the same way.
                    var build = new InterviewBuilder(false);
                    IStructureLive dissect = new StructureLive();
                    var dissectBuilder = new StructureBuilder(ref dissect);
                    foreach (var group in PartitionKeywords(section.AllKeywords))
                    {
                        Identifier groupID = null;
                        var head = group.First();
                        // A head with group ID above zero gets a wrapping identifier made of the
                        // Structure and Field parts, plus an instance part when it repeats.
                        // Ungrouped runs open a section with a null ID and no wrapping structure.
                        int headID = GetGroup(head);

                        if (headID > 0)
                        {
                            IdentBuilder ident = new IdentBuilder(IdentifierType.Structure);
                            ident.AddPart(PartKey.Structure, headID);
                            ident.AddPart(PartKey.Field, head.KeywordID);
                            if (IsKeywordRepeatable(head))
                            {
                                ident.AddInstance();
                            }

                            groupID = ident.Complete();
                        }

                        build.OpenSection(groupID);
                        if (groupID != null)
                        {
                            dissectBuilder.OpenStructure(groupID, GetMaxOccurs(head));
                        }

                        // The head is added without maxOccurs, so its own identifier never gets an
                        // instance part. The members that follow pass their own MaxOccurs.
                        RecurseKeywordDefinition(head, dissectBuilder, build);
                        foreach (var subDefinition in group.Skip(1))
                        {
                            RecurseKeywordDefinition(subDefinition, dissectBuilder, build, GetMaxOccurs(subDefinition));
                        }

                        build.CloseSection();
                        if (groupID != null)
                        {
                            dissectBuilder.CloseStructure();
                        }
                    }

                    // Only the dictionary's own language gets a layout, even though TOC labels are
                    // set for both languages.
                    var layout = new Dictionary<LanguageEnum, ILayoutSection>();
                    layout.Add(dictionary.Language, build.Complete());
                    var addPage = new PageIndex(dissectBuilder.GetNodes(), layout);
                    // Append the page to the dictionary
                    pageIndex.Add(page, addPage);

                    // The TOC node and the page link both use the section ID string as their
                    // Source value and page name.
                    var nodeID = IDT.FromSingle(IdentifierType.PageIndex, PartType.Type, PartKey.Source, page);

                    // Open the nodes
                    tocBuilderEN.OpenNode(nodeID, TocType.Page, page);
                    tocBuilderFR.OpenNode(nodeID, TocType.Page, page);

                    // Append the labels
                    tocBuilderEN.SetLabel(section.Text);
                    tocBuilderFR.SetLabel(sectionFR.Text);

                    // Associate the page index
                    tocBuilderEN.AssociatePage(new PageLink(page), addPage);
                    tocBuilderFR.AssociatePage(new PageLink(page), addPage);

                    // Close the nodes
                    tocBuilderEN.CloseNode();
                    tocBuilderFR.CloseNode();

                    // Dissect structure and append to structure
                    var structureBuilder = new StructureBuilder(ref structure);
                    structureBuilder.RecurseAppend(dissectBuilder.Pointer);
                }
            }
        }

        /// <summary>
        /// Turns a keyword's jurisdiction bit mask into a relevance. The bit layout depends on
        /// TaxMode, and any bit not listed is ignored. For example, with mask 768 (512 + 256),
        /// Personal mode yields BC and QC, while Business mode yields NU and ON.
        /// </summary>
        private IRelevance relevantJurisdictions(int jurMask)
        {
            // Stays the empty relevance when TaxMode is neither Personal nor Business.
            var result = EmptyRLC.Instance as IRelevance;
            var jurs = new List<TaxJurisdiction>();

            if (this.TaxMode == TaxTypeEnum.Personal)
            {
                if ((jurMask & 262144) != 0) jurs.Add(TaxJurisdiction.CF);
                if ((jurMask & 16384) != 0) jurs.Add(TaxJurisdiction.CF);
                if ((jurMask & 8192) != 0) jurs.Add(TaxJurisdiction.SK);
                if ((jurMask & 4096) != 0) jurs.Add(TaxJurisdiction.MB);
                if ((jurMask & 2048) != 0) jurs.Add(TaxJurisdiction.PE);
                if ((jurMask & 1024) != 0) jurs.Add(TaxJurisdiction.AB);
                if ((jurMask & 512) != 0) jurs.Add(TaxJurisdiction.BC);
                if ((jurMask & 256) != 0) jurs.Add(TaxJurisdiction.QC);
                if ((jurMask & 128) != 0) jurs.Add(TaxJurisdiction.NU);
                if ((jurMask & 64) != 0) jurs.Add(TaxJurisdiction.ON);
                if ((jurMask & 32) != 0) jurs.Add(TaxJurisdiction.NT);
                if ((jurMask & 16) != 0) jurs.Add(TaxJurisdiction.YT);
                if ((jurMask & 8) != 0) jurs.Add(TaxJurisdiction.NL);
                if ((jurMask & 4) != 0) jurs.Add(TaxJurisdiction.NB);
                if ((jurMask & 2) != 0) jurs.Add(TaxJurisdiction.NS);
                if ((jurMask & 1) != 0) jurs.Add(TaxJurisdiction.XF);

                result = RelevanceBuilder.AddJurisdictions(EmptyRLC.Instance, jurs.ToArray());
            }

            if (this.TaxMode == TaxTypeEnum.Business)
            {
                if ((jurMask & 32768) != 0) jurs.Add(TaxJurisdiction.CF);
                if ((jurMask & 16384) != 0) jurs.Add(TaxJurisdiction.MB);
                if ((jurMask & 8192) != 0) jurs.Add(TaxJurisdiction.PE);
                if ((jurMask & 4096) != 0) jurs.Add(TaxJurisdiction.AB);
                if ((jurMask & 2048) != 0) jurs.Add(TaxJurisdiction.BC);
                if ((jurMask & 1024) != 0) jurs.Add(TaxJurisdiction.QC);
                if ((jurMask & 512) != 0) jurs.Add(TaxJurisdiction.NU);
                if ((jurMask & 256) != 0) jurs.Add(TaxJurisdiction.ON);
                if ((jurMask & 128) != 0) jurs.Add(TaxJurisdiction.NT);
                if ((jurMask & 64) != 0) jurs.Add(TaxJurisdiction.YT);
                if ((jurMask & 32) != 0) jurs.Add(TaxJurisdiction.YT);
                if ((jurMask & 16) != 0) jurs.Add(TaxJurisdiction.NL);
                if ((jurMask & 8) != 0) jurs.Add(TaxJurisdiction.NB);
                if ((jurMask & 4) != 0) jurs.Add(TaxJurisdiction.NB);
                if ((jurMask & 2) != 0) jurs.Add(TaxJurisdiction.NS);
                if ((jurMask & 1) != 0) jurs.Add(TaxJurisdiction.XF);

                result = RelevanceBuilder.AddJurisdictions(EmptyRLC.Instance, jurs.ToArray());
            }

            return result;
        }

        #endregion Read Dictionary

        #region Additional read for keyword dictionary

        /// <summary>
        /// Walks the keywords in dictionary order. A grouped keyword starts AppendGroup only when
        /// its group ID differs from the previous keyword's; ungrouped keywords are added one by
        /// one. For example, group IDs [0,7,7,0,7] give a single node, group 7 built once at the
        /// second keyword and skipped at the third, another single node, and then group 7 built
        /// again at the fifth.
        /// </summary>
        public IEnumerable<IStructureItem> CreateStructure(IKeywordDictionary dictionary)
        {
            IStructureLive dissect = new StructureLive();
            var dissectBuilder = new StructureBuilder(ref dissect);

            int lastGroup = 0;
            foreach (var kw in dictionary.Keywords)
            {
                // The reference item is the first top-level reference structure node whose Field
                // part equals this keyword ID. In the grouped case it is passed on as the lookup
                // for the group head.
                var reference = this.referenceStructure.Children.FirstOrDefault(q => q.ID.CompareIdentPart(PartKey.Field, kw.KeywordID));
                int groupID = GetGroup(kw);

                // kw belongs to a group.
                if (groupID > 0)
                {
                    if (groupID != lastGroup)
                    {
                        AppendGroup(dictionary, GetGroupedDefinitions(dictionary, groupID) , dissectBuilder, reference);
                    }
                }
                else
                {
                    RecurseKeywordDefinition(kw, dissectBuilder, GetMaxOccurs(kw), reference);
                }

                lastGroup = groupID;
            }

            // Returns only the top-level children of the detached tree. Grouped keywords sit
            // beneath their group nodes.
            return dissect.Children;
        }

        private void CreateTocAndPages(IKeywordDictionary dictionary, IEnumerable<IStructureItem> structure, TocBuilder tBuild, IDictionary<string, IPageIndex> pages, IFactoryContext context)
        {
            if (dictionary == null || structure == null)
            {
                // A null dictionary or structure aborts generation with XiglFormatException
                // instead of producing partial output.
                throw new XiglFormatException();
            }

            // -- Toc + Pages by Section --

            // Get the identifier of the structure that holds all QC structures.
            var gateHelper = IDT.FromSingle(IdentifierType.Structure, PartType.Field, PartKey.Field, ReservedKeywordID.GATE_COMMAND);
            var gate = StructureBuilder.CreateIdentifierNodes(structure.Where(q => q.ID.Compare(gateHelper))).ToList();

            // For each section in the keyword dictionary
            foreach (var section in dictionary.Sections)
            {
                var page = section.SectionID.ToString();
                var nodeID = IDT.FromSingle(IdentifierType.PageIndex, PartType.Type, PartKey.Source, page);
                var node = this.referenceToc.Children.FirstOrDefault(q => q.ID.Compare(nodeID));

                tBuild.OpenNode(nodeID, TocType.Grouping, page, expressions: node?.Expressions);
                tBuild.SetLabel(section.Text, LanguageEnum.ENG);

                // The French label is read from the FRA sub-dictionary, found by casting the
                // dictionary to IGlobalKeywordDictionary and matching on SectionID.
                var sectionFR = (dictionary as IGlobalKeywordDictionary)[LanguageEnum.FRA].Sections.FirstOrDefault(s => s.SectionID == section.SectionID);
                tBuild.SetLabel(sectionFR.Text, LanguageEnum.FRA);

                // The section's first keyword decides the branch, and only the ungrouped branch
                // sets the type to Grouping again. Both branches then collect an identifier per
                // keyword and hand AppendPage the top-level structure items that CompareMany
                // matches against them.
                if (GetGroup(section.AllKeywords.FirstOrDefault()) == 0)
                {
                    tBuild.SetType(TocType.Grouping);
                    List<Identifier> all = new List<Identifier>();
                    foreach (var keyword in section.AllKeywords)
                    {
                        all.Add(BuildIdentifier(keyword));
                    }

                    AppendPage(dictionary, structure.Where(q => q.ID.CompareMany(all)), tBuild, pages, section, page, context);
                }
                else
                {
                    List<Identifier> all = new List<Identifier>();
                    foreach (var keyword in section.AllKeywords)
                    {
                        all.Add(BuildIdentifier(keyword));
                    }

                    AppendPage(dictionary, structure.Where(q => q.ID.CompareMany(all)), tBuild, pages, section, page, context);
                }

                tBuild.CloseNode();
            }

            // Closes any TOC nodes still open once every section has been processed.
            tBuild.CloseAllNodes();
        }

        /// <summary>
        /// Builds a TOC page node and a two-language page for a single structure item, named by its
        /// keyword's Name. Items whose ID has no Field part are skipped. The English and French
        /// layouts come from the same BuildPage call bracketed by OpenGroup and CloseGroup on the
        /// item ID.
        /// </summary>
        private void AppendTocAndPages(IKeywordDictionary dictionary, IStructureItem structure, TocBuilder tBuild, IDictionary<string, IPageIndex> pages, IFactoryContext context)
        {
            // Get the element field id at index one and load the definition.
            var id = structure.ID.HasPart(PartKey.Field) ? (int)structure.ID.GetVal(PartKey.Field) : (int?)null;
            if (id == null)
            {
                return;
            }

            var definition = dictionary.GetKeyword((int)id);
            var name = definition.Name;

            var maxOccurs = (Int16?)definition.MaxOccurs;
            var nodeID = IDT.FromSingle(IdentifierType.PageIndex, PartType.Type, PartKey.Source, name);

            tBuild.OpenNode(nodeID, TocType.Page, name, maxOccurs);
            // The label uses the help summary when help exists, and "-" otherwise. The French
            // label applies the same rule to the FRA definition.
            tBuild.SetLabel(definition.Help != null ? definition.Help.Summary : "-", LanguageEnum.ENG);

            var definitionFR = (dictionary as IGlobalKeywordDictionary)[LanguageEnum.FRA].GetKeyword((int)id);
            tBuild.SetLabel(definitionFR.Help != null ? definitionFR.Help.Summary : "-", LanguageEnum.FRA);

            var page = new Dictionary<LanguageEnum, ILayoutSection>();
            context.OpenGroup(structure.ID);
            page.Add(LanguageEnum.ENG, InterviewFactory.BuildPage(structure, context));
            page.Add(LanguageEnum.FRA, InterviewFactory.BuildPage(structure, context));
            context.CloseGroup(structure.ID);
            var index = new PageIndex(StructureBuilder.CreateIdentifierNodes(new[] { structure }), page);
            // The page is registered under the keyword name, so a repeated name makes
            // Dictionary.Add throw.
            pages.Add(name, index);
            tBuild.AssociatePage(new PageLink(name, EmptyRLC.Instance), index);

            tBuild.CloseNode();
        }

        /// <summary>
        /// Adds the section's TOC children and its page. Every structure item that has children
        /// becomes a Grouping node named by its Field value, holding an identifier-only page with
        /// no layouts. The whole section is then laid out in English and French under the section
        /// page name, all within one context group opened on the first item's ID.
        /// </summary>
        private void AppendPage(IKeywordDictionary dictionary, IEnumerable<IStructureItem> structure, TocBuilder tBuild, IDictionary<string, IPageIndex> pages, IKeywordDictionarySection section, string page, IFactoryContext context)
        {
            context.OpenGroup(structure.FirstOrDefault().ID);
            foreach (var subNode in structure.Where(q => q.Children.Any()))
            {
                string nodeName = null;
                // Items without a Field part get an empty name. Because these names go into the
                // shared pageIndex, each one must be unique across all sections.
                nodeName = IDT.PrintVal(subNode.ID, PartKey.Field) ?? "";

                tBuild.OpenNode(IDT.FromSingle(IdentifierType.PageIndex, PartType.Type, PartKey.Source, nodeName), TocType.Grouping, nodeName);
                // Only an English label is set for these subnodes, and it is printed from the
                // identifier's keyword.
                tBuild.SetLabel(IDT.PrintKeyword(subNode.ID), LanguageEnum.ENG);
                var dissect = new PageIndex(StructureBuilder.CreateIdentifierNodes(new[] { subNode }), new Dictionary<LanguageEnum, ILayoutSection>());
                pages.Add(nodeName, dissect);
                tBuild.AssociatePage(new PageLink(nodeName, EmptyRLC.Instance), dissect);
                tBuild.CloseNode();
            }

            var layout = new Dictionary<LanguageEnum, ILayoutSection>();

            // Create the tree for the page.
            layout.Add(LanguageEnum.ENG, InterviewFactory.BuildPage(section.Text, structure, context));
            // The French page title is the text of the FRA section with the same SectionID, found
            // the same way as in CreateTocAndPages.
            layout.Add(LanguageEnum.FRA, InterviewFactory.BuildPage(((dictionary as IGlobalKeywordDictionary)[LanguageEnum.FRA]).Sections.FirstOrDefault(s => s.SectionID == section.SectionID).Text, structure, context));

            var index = new PageIndex(StructureBuilder.CreateIdentifierNodes(structure), layout);
            pages.Add(page, index);
            tBuild.AssociatePage(new PageLink(page, EmptyRLC.Instance), index);
            // Closes the group opened at the start on the same first item's ID, so OpenGroup and
            // CloseGroup stay paired.
            context.CloseGroup(structure.FirstOrDefault().ID);
        }

        /// <summary>
        /// Builds the identifier CreateTocAndPages matches against: a Field part, then a Structure
        /// part when the keyword is grouped, then an instance part when it repeats. For example,
        /// keyword 12 in group 3 with MaxOccurs 4 gives Field 12, Structure 3 and an instance part.
        /// </summary>
        private Identifier BuildIdentifier(IKeywordDefinition kw)
        {
            IdentBuilder identBuilder = new IdentBuilder(IdentifierType.Structure);
            identBuilder.AddPart(PartKey.Field, kw.KeywordID);
            var group = GetGroup(kw);
            if (group > 0)
            {
                identBuilder.AddPart(PartKey.Structure, group);
            }

            if (IsKeywordRepeatable(kw))
            {
                identBuilder.AddInstance();
            }

            return identBuilder.Complete();
        }

        /// <summary>
        /// Opens one structure node for the group, keyed by its Structure and Field parts plus an
        /// instance part when the head repeats. It adds the head and then each member, and recurses
        /// into subgroup branches so nested groups become nested structure nodes.
        /// </summary>
        private void AppendGroup(IKeywordDictionary dictionary, IEnumerable<IKeywordDefinition> keywords, StructureBuilder sBuild, IStructureItem lookup = null)
        {
            if (dictionary == null || keywords == null)
            {
                return;
            }

            // First item in keyword list determines how this enumerable is structured,
            // It will always be a group or the single keyword in a group.
            var group = keywords.First();
            var groupID = GetGroup(group);
            IdentBuilder ident = new IdentBuilder(IdentifierType.Structure);
            ident.AddPart(PartKey.Structure, groupID);
            ident.AddPart(PartKey.Field, group.KeywordID);
            if (IsKeywordRepeatable(group))
            {
                ident.AddInstance();
            }

            var groupIdent = ident.Complete();
            // The group node carries the head's MaxOccurs, whereas the head keyword itself is
            // added below without maxOccurs.
            sBuild.OpenStructure(groupIdent, GetMaxOccurs(group));
            RecurseKeywordDefinition(group, sBuild, lookup: lookup);
            foreach (var kw in keywords.Skip(1))
            {
                // Each member looks up its own reference node by keyword ID. Only the head reuses
                // the lookup passed in.
                var reference = this.referenceStructure.Children.FirstOrDefault(q => q.ID.CompareIdentPart(PartKey.Field, kw.KeywordID));
                if (kw.IsSubGroupBranch)
                {
                    AppendGroup(dictionary, GetGroupedDefinitions(dictionary, kw.SubGroup.GroupID), sBuild, reference);
                }
                else
                {
                    RecurseKeywordDefinition(kw, sBuild, GetMaxOccurs(kw), reference);
                }
            }

            sBuild.CloseStructure();
        }

        /// <summary>
        /// Gets the keyword definitions of the group with the specified id.
        /// </summary>
        private IEnumerable<IKeywordDefinition> GetGroupedDefinitions(IKeywordDictionary dictionary, int id)
        {
            return dictionary.GetGroup(id).Keywords;
        }

        private void RecurseKeywordDefinition(IKeywordDefinition definition, StructureBuilder structureBuilder,
            InterviewBuilder interviewBuilder, short? maxOccurs = null, IStructureItem lookup = null)
        {
            if (definition != null && structureBuilder != null && interviewBuilder != null)
            {
                // Structure and fieldset are opened in this order and closed in reverse, because
                // CreateField and CreateOtherField add each input to both builders at once.
                var kwID = CreateKeywordIdentifier(definition, maxOccurs);
                var kwRelevance = relevantJurisdictions(definition.JurMask);
                structureBuilder.OpenStructure(kwID, maxOccurs, kwRelevance);
                interviewBuilder.OpenFieldset(kwID, maxOccurs);
                interviewBuilder.AddLabel(CreateKeywordLabel(definition));
                CreateField(definition, 1, structureBuilder, interviewBuilder);
                CreateField(definition, 2, structureBuilder, interviewBuilder);
                CreateOtherField(definition, structureBuilder, interviewBuilder);
                interviewBuilder.CloseFieldset();
                structureBuilder.CloseStructure();
            }
        }

        // this is a helper function called from CreateStructure
        private void RecurseKeywordDefinition(IKeywordDefinition definition, StructureBuilder structureBuilder, short? maxOccurs = null, IStructureItem lookup = null)
        {
            if (definition != null && structureBuilder != null)
            {
                var kwID = CreateKeywordIdentifier(definition, maxOccurs);
                var kwRelevance = relevantJurisdictions(definition.JurMask);
                List<IValueItem> validInput = new List<IValueItem>();
                List<IExpression> expressions = new List<IExpression>();
                List<IValidationProperty> allRules = new List<IValidationProperty>();
                foreach (byte field in this.fields)
                {
                    // Finds the reference value whose ID equals this field index, such as 1 or 2,
                    // when a reference node was supplied.
                    var itemLookup = lookup?.Values.FirstOrDefault(q => q.ID == field);
                    var type = GetKeywordDataType(definition, field);
                    if (type.HasValue)
                    {
                        var inputType = EnumFormatter.InputLegacy(type.Value);

                        var rules = new List<IValidationProperty>();
                        // Collects generated rules into the list instead of an input. A non-null
                        // result, which only rules 8 and 44 produce, replaces the input type
                        // derived from the data type.
                        var inputTypeCached = SetRule(definition, inputType.ValueEnum(), null, rules, expressions);

                        // Merge the rules.
                        if (itemLookup != null)
                        {
                            // A reference rule replaces generated rules of the same type, except
                            // for MinChars, MaxChars, Format and Expression, which are added
                            // alongside. For example, a generated Regex plus a reference Regex
                            // leaves only the reference one.
                            foreach (var prop in itemLookup.Validation)
                            {
                                var item = prop.Type;
                                if (!(item == ValueValidationType.MinChars ||
                                    item == ValueValidationType.MaxChars ||
                                    item == ValueValidationType.Format ||
                                    item == ValueValidationType.Expression))
                                {
                                    rules.RemoveAll(q => q.Type == prop.Type);
                                }

                                rules.Add(prop);
                            }
                        }

                        // Add the input for the specific field index.
                        validInput.Add(StructureFactory.CreateValue(field, inputTypeCached ?? inputType, null, rules));
                    }
                }

                if (definition.OtherTextEnum != null)
                {
                    // The "other" value always takes index 0 and is shown only when the choice
                    // field holds the other-text enum value. For example, choice field 2 and enum
                    // value 5 give "SET(#.0.IsVisible, #.2.Value==5)".
                    var otherFieldStatus = GetEnumFieldID(definition);
                    validInput.Add(StructureFactory.CreateValue(0, InputType.other, null, null));

                    string visibility = string.Format(_OtherFieldVisibilityExpressionFormat, otherFieldStatus.Value, definition.OtherTextEnum.Value);
                    expressions.Add(ExpressionFactory.CreateExpression(null, visibility, true));
                }

                if (lookup != null)
                {
                    foreach (var customExpr in lookup.Expressions)
                    {
                        expressions.Add(customExpr);
                    }

                    foreach (var rule in lookup.Rules)
                    {
                        allRules.Add(rule);
                    }
                }

                // Opened and closed immediately, so each keyword becomes a leaf node that holds
                // only values, expressions and rules.
                structureBuilder.OpenStructure(kwID, maxOccurs, kwRelevance, values: StructureFactory.CopyValuesLive(validInput), expressions: expressions, rules: allRules);
                structureBuilder.CloseStructure();
            }
        }

        /// <summary>
        /// Splits the definitions into runs of consecutive keywords that share a group ID. For
        /// example, group IDs [0,0,4,4,0] give [a,b], [c,d] and [e]. The same group appearing again
        /// later starts a new run. A new list is allocated for each run rather than cleared, so
        /// runs already yielded stay intact.
        /// </summary>
        private static IEnumerable<IEnumerable<IKeywordDefinition>> PartitionKeywords(IEnumerable<IKeywordDefinition> definitions)
        {
            List<IKeywordDefinition> list = new List<IKeywordDefinition>();
            int lastGroupID = 0;

            foreach (var definition in definitions)
            {
                // Get the groupID of the keyword.
                var groupID = GetGroup(definition);
                if (groupID != lastGroupID)
                {
                    if (list.Count > 0)
                    {
                        yield return list;
                    }

                    list = new List<IKeywordDefinition>();
                }

                list.Add(definition);
                lastGroupID = groupID;
            }

            if (list.Count > 0)
            {
                yield return list;
            }
        }

        /// <summary>
        /// Only used for appending the id attributes present on sections into the keyword dictionaries original structure.
        /// </summary>
        /// <param name="layouts"></param>
        private IEnumerable<IdentifierNode> AppendIdentifiers(IEnumerable<ILayoutArea> layouts)
        {
            // A null layout list yields no identifiers instead of throwing.
            if (layouts == null)
            {
                return Enumerable.Empty<IdentifierNode>();
            }

            var nodes = new List<IdentifierNode>();
            RecurseIdentifiers(nodes, layouts);
            return nodes;
        }

        /// <summary>
        /// Sections with an ID become a node holding their children's identifiers, while sections
        /// without an ID add their children directly to the current list. Other areas with an ID
        /// become leaf nodes. When such an ID has an instance part, the ID derived by
        /// FromSkipEnum(0) is also added, but only once within the current list.
        /// </summary>
        private void RecurseIdentifiers(List<IdentifierNode> nodes, IEnumerable<ILayoutArea> layouts)
        {
            if (layouts == null)
            {
                return;
            }

            foreach (var layout in layouts)
            {
                if (layout.Type == LayoutType.Section)
                {
                    if (layout.ID != null)
                    {
                        var siblings = new List<IdentifierNode>();
                        RecurseIdentifiers(siblings, (layout as ILayoutSection).Layouts);
                        nodes.Add(new IdentNode(layout.ID, siblings));
                    }
                    else
                    {
                        RecurseIdentifiers(nodes, (layout as ILayoutSection).Layouts);
                    }
                }
                else
                {
                    if (layout.ID != null)
                    {
                        nodes.Add(new IdentNode(layout.ID, Enumerable.Empty<IdentifierNode>()));
                        if (layout.ID.HasPart(PartKey.Instance))
                        {
                            var baseID = layout.ID.FromSkipEnum((short)0);
                            if (!nodes.Any(q => q.GetID.Compare(baseID)))
                            {
                                nodes.Add(new IdentNode(baseID, Enumerable.Empty<IdentifierNode>()));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds input field 1 or 2 when the keyword defines a data type for it. The index is used
        /// as both input arguments. The type, keyword rule and enum options are applied to the
        /// input before it is added as a structure value.
        /// </summary>
        private void CreateField(IKeywordDefinition definition, byte index, StructureBuilder structureBuilder, InterviewBuilder interviewBuilder)
        {
            if (definition != null && structureBuilder != null && interviewBuilder != null)
            {
                var type = GetKeywordDataType(definition, index);
                if (type.HasValue)
                {
                    var input = interviewBuilder.AddInput(index, index);
                    if (input != null)
                    {
                        input.SetInputType(type.Value);
                        SetRule(definition, input.ValueType, input);
                        AddOptions(definition, input);
                        structureBuilder.AddValue(input);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the free-text "other" input, at index 0, when the keyword defines an other-text
        /// enum value and has a choice field.
        /// </summary>
        private void CreateOtherField(IKeywordDefinition definition, StructureBuilder structureBuilder, InterviewBuilder interviewBuilder)
        {
            if (definition != null)
            {
                if (definition.OtherTextEnum != null)
                {
                    int? enumField = GetEnumFieldID(definition);

                    // enumField should never lack a value but condition added for a more stable factory.
                    if (enumField != null)
                    {
                        if (structureBuilder != null && interviewBuilder != null)
                        {
                            var input = interviewBuilder.AddInput(0, 0);
                            if (input != null)
                            {
                                input.SetInputType(InputType.other);
                                structureBuilder.AddValue(input);

                                // Workaround is needed as expressions do not think visibility is tied to parent.
                                string visibility = string.Format(_OtherFieldVisibilityExpressionFormat, enumField.Value, definition.OtherTextEnum.Value);
                                structureBuilder.AddExpression(null, visibility);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the keyword's rule number to a BuildInput, to a property list, or to both,
        /// skipping whichever is null. A rule whose expected ValType does not match breaks out with
        /// no change. The return is a substitute input type only for rule 8, which gives T9, and
        /// for rule 44 on a Choice type. Every other path, including rule numbers not listed,
        /// returns null.
        /// </summary>
        private InputType? SetRule(IKeywordDefinition definition, ValType type, BuildInput input, List<IValidationProperty> properties = null, List<IExpression> expressions = null)
        {
            if (definition != null)
            {
                if (input != null || properties != null)
                {
                    var rule = GetRule(definition);
                    if (rule != null)
                    {
                        switch (rule.Value)
                        {
                            // List of rules with related output type and biz equation (if required).
                            // These are values from BRINEMEX Keyword RTF, not validationRuleTypeEnumType in XIGL schema.

                            case 49: // Rule: Length must be exactly "Value 1", and should be numeric digits only
                            case 50: // Rule: Length must be exactly "Value 1", and should be alphabetical characters only
                            case 51: // Rule: Length must be exactly "Value 1", and should be alphanumeric characters only
                            case 52: // Rule: Length must be exactly "Value 1", and should be with up to 3 decimals
                            case 53: // Rule: Length must be exactly "Value 1", and should be currency digits only
                            case 54: // Rule: Length must be exactly "Value 1", and should be with up to 2 decimals
                            case 55: // Rule: Length must be exactly "Value 1", and should be correct date format only (YYYYMMDD or MMDDYYYY)
                            case 56: // Rule: Length must be exactly "Value 1", and should be In format n text Value 1 and text Value 2, where n is digits only
                                // These rules, like 1 and 21 below, are accepted but change
                                // neither the input nor the properties.
                                break;

                            case 1: // Rule: Must be numeric only, and would be Value 2 digits only
                                break;

                            case 2: // Rule: Define Account Number Type
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^[A-Z]{3}-\d{5}-\d$";
                                    input.Mask = @"LLL-#####-#";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^[A-Z]{3}-\d{5}-\d$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"LLL-#####-#"));
                                }

                                break;

                            case 3: // Define Account Number Type
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^\d{8}$";
                                    input.Mask = @"########";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^\d{8}$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"########"));
                                }

                                break;

                            case 4: // Define Account Number Type
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^\d{3}$";
                                    input.Mask = @"###";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^\d{3}$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"###"));
                                }

                                break;

                            case 5: // Define Account Number Type
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^\d{5}$";
                                    input.Mask = @"#####";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^\d{5}$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"#####"));
                                }

                                break;

                            case 7: // Define Account Number Type
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^[A-Z]-\d{5}$";
                                    input.Mask = @"L-#####";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^[A-Z]-\d{5}$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"L-#####"));
                                }

                                break;

                            case 8: // Rule: SIN (Social Insurance Number)
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.SetInputType(KeywordDataType.T9); // Use T9 as a substitute until the SIN is supported.
                                }

                                return EnumFormatter.InputLegacy(KeywordDataType.T9);

                            case 10: // Rule: Account is four digits
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^\d{4}$";
                                    input.Mask = @"####";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^\d{4}$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"####"));
                                }

                                break;

                            case 13: // Rule: Must be 10 Digits followed by two alphabets followed by a 4 digit number. Used for account numbers in NB
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^\d{10}[A-Z]{2}\d{4}$";
                                    input.Mask = @"##########LL####";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^\d{10}[A-Z]{2}\d{4}$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"##########LL####"));
                                }

                                break;

                            case 14: // Rule: Value must be in format "QAF 99 #####" where # is digits only
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^QAF\s99\s\d{5}$";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^QAF\s99\s\d{5}$"));
                                }

                                break;

                            case 21: // Rule: Value must be a percentage between 0 and 100
                                break;

                            case 22: // Rule: Value must be formatted as an int and have a fixed length
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    // Fixed length is expressed by making the minimum equal to the
                                    // maximum, and the property branch does the same by copying an
                                    // existing MaxValue.
                                    input.Min = input.Max;
                                }

                                if (properties != null)
                                {
                                    var size = properties.FirstOrDefault(q => q.Type == ValueValidationType.MaxValue);
                                    if (size != null)
                                    {
                                        properties.Add(new ValidationProperty(ValueValidationType.MinValue, size.Value));
                                    }
                                }

                                break;

                            case 28: // Rule: Must be a date within the tax year
                                if (type != ValType.Date) break;
                                if (input != null)
                                {
                                    input.Min = new DateTime((int)Year, 1, 1);
                                    input.Max = new DateTime((int)Year + 1, 12, 31);
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.MinValue, new DateTime((int)Year, 1, 1)));
                                    properties.Add(new ValidationProperty(ValueValidationType.MaxValue, new DateTime((int)Year + 1, 12, 31)));
                                }

                                break;

                            case 31: // Rule: Must be a date prior to 31 DEC of current year
                                // For example, with Year 2020 the allowed range runs from 1
                                // January 2019 to 31 December 2020.
                                if (type != ValType.Date) break;
                                if (input != null)
                                {
                                    input.Min = new DateTime((int)Year - 1, 1, 1);
                                    input.Max = new DateTime((int)Year, 12, 31);
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.MinValue, new DateTime((int)Year - 1, 1, 1)));
                                    properties.Add(new ValidationProperty(ValueValidationType.MaxValue, new DateTime((int)Year, 12, 31)));
                                }

                                break;

                            case 33: // Rule: Must be a date within the year
                                // For example, with Year 2020 the range is 1 January 2020 to 31
                                // December 2020.
                                if (type != ValType.Date) break;
                                if (input != null)
                                {
                                    input.Min = new DateTime((int)Year, 1, 1);
                                    input.Max = new DateTime((int)Year, 12, 31);
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.MinValue, new DateTime((int)Year, 1, 1)));
                                    properties.Add(new ValidationProperty(ValueValidationType.MaxValue, new DateTime((int)Year, 12, 31)));
                                }

                                break;

                            case 34: // 9 Character alphanumeric
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^[A-Z]{2}\d{7}$";
                                    input.Mask = @"LL#######";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^[A-Z]{2}\d{7}$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"LL#######"));
                                }

                                break;

                            case 35: // 8 Character alphanumeric
                                if (type != ValType.Text) break;
                                if (input != null)
                                {
                                    input.Regex = @"^[A-Z]{2}\d{6}$";
                                    input.Mask = @"LL######";
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.Regex, @"^[A-Z]{2}\d{6}$"));
                                    properties.Add(new ValidationProperty(ValueValidationType.Mask, @"LL######"));
                                }

                                break;

                            case 44: // Rule: Must be equal to option 1 or 2 (default)
                                // A yesNo input becomes a check input whatever the ValType, but
                                // the substitute type is returned only for Choice.
                                if (input != null && input.Type == InputType.yesNo)
                                {
                                    input.SetInputType(KeywordDataType.Check);
                                }

                                if (type != ValType.Choice) break;
                                return EnumFormatter.InputLegacy(KeywordDataType.Check);

                            case 48: // Rule: Value must be a valid whole number percentage.
                                // The input maximum is set only for an input at index 0. The
                                // property list always receives MaxChars as MaxValue.
                                if (input != null && input.Index == 0)
                                {
                                    input.Max = definition.MaxChars;
                                }

                                if (properties != null)
                                {
                                    properties.Add(new ValidationProperty(ValueValidationType.MaxValue, definition.MaxChars));
                                }

                                break;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the options of the keyword's enumeration set to the specified input when it is a select or radio input.
        /// </summary>
        /// <param name="definition">the keyword dictionary definintion</param>
        /// <param name="input">The input that is to be modified</param>
        private void AddOptions(IKeywordDefinition definition, BuildInput input)
        {
            // Options are added only to fixed select, flexible select and flexible radio inputs,
            // and only when the keyword has an enum set.
            if (definition != null && input != null)
            {
                var type = input.Type;
                if (type == InputType.fixedSelect || type == InputType.flexSelect || type == InputType.flexRadio)
                {
                    if (definition.EnumSet != null)
                    {
                        foreach (var value in definition.EnumSet.EnumSetOptions)
                        {
                            // Option text falls back to the numeric value when the text is null.
                            input.Options.Add(new EnumOption(value.Value, value.Text ?? value.Value.ToString()));
                        }
                    }
                }
            }
        }

        #endregion Additional read for keyword dictionary

        #region Support Methods

        /// <summary>
        /// Gives a Field part, plus an instance part only when maxOccurs is above 1. A null
        /// definition yields null.
        /// </summary>
        private static Identifier CreateKeywordIdentifier(IKeywordDefinition definition, short? maxOccurs)
        {
            Identifier identifier = null;
            if (definition != null)
            {
                var builder = new IdentBuilder(IdentifierType.Structure);
                builder.AddPart(PartKey.Field, definition.KeywordID);
                if (maxOccurs.HasValue && maxOccurs.Value > 1)
                {
                    builder.AddInstance();
                }

                identifier = builder.Complete();
            }

            return identifier;
        }

        /// <summary>
        /// Returns an identifier only for the group's header keyword; for any other keyword it
        /// returns null.
        /// </summary>
        private static Identifier CreateGroupIdentifier(IKeywordDefinition definition)
        {
            Identifier identifier = null;
            if (definition != null && definition.Group != null && definition.Group.GroupHeader == definition)
            {
                var builder = new IdentBuilder(IdentifierType.Structure);
                builder.AddPart(PartKey.Structure, definition.Group.GroupID);
                builder.AddPart(PartKey.Field, definition.KeywordID);
                if (IsKeywordRepeatable(definition))
                {
                    builder.AddInstance();
                }

                identifier = builder.Complete();
            }

            return identifier;
        }

        /// <summary>
        /// Produces the bold bracketed name followed by the help summary when one exists. For
        /// example, name "X1" with summary "Total" gives "{b}[X1]{/b} Total". A null definition
        /// gives an empty string.
        /// </summary>
        private static string CreateKeywordLabel(IKeywordDefinition definition)
        {
            StringBuilder build = new StringBuilder();
            if (definition != null)
            {
                build.Append("{b}");
                build.AppendFormat("[{0}]", definition.Name);
                build.Append("{/b}");
                if (definition.Help != null && !string.IsNullOrWhiteSpace(definition.Help.Summary))
                {
                    build.AppendFormat(" {0}", definition.Help.Summary);
                }
            }

            return build.ToString();
        }

        /// <summary>
        /// Returns 1 when field 1 is a Choice, otherwise 2 when field 2 is a Choice, and null when
        /// neither is. Field 1 takes precedence.
        /// </summary>
        private static int? GetEnumFieldID(IKeywordDefinition definition)
        {
            int? field = null;
            if (definition != null)
            {
                if (definition.TypeField1 == KeywordDataType.Choice)
                {
                    field = 1;
                }
                else if (definition.TypeField2 != null)
                {
                    if (definition.TypeField2.Value == KeywordDataType.Choice)
                    {
                        field = 2;
                    }
                }
            }

            return field;
        }

        /// <summary>
        /// The definition must not be null. A subgroup branch's subgroup ID takes priority over its
        /// group ID, and 0 means ungrouped, which callers test with greater than 0.
        /// </summary>
        private static int GetGroup(IKeywordDefinition definition)
        {
            int id = 0;
            if (definition.IsSubGroupBranch)
            {
                id = definition.SubGroup.GroupID;
            }
            else if (definition.Group != null)
            {
                id = definition.Group.GroupID;
            }

            return id;
        }

        /// <summary>
        /// Only indexes 1 and 2 map to type fields; any other index returns null.
        /// </summary>
        private static KeywordDataType? GetKeywordDataType(IKeywordDefinition definition, int index)
        {
            KeywordDataType? returnValue = null;
            if (definition != null)
            {
                switch (index)
                {
                    case 1:
                        returnValue = definition.TypeField1;
                        break;

                    case 2:
                        returnValue = definition.TypeField2;
                        break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns MaxOccurs only when it lies strictly between 1 and Int16.MaxValue. For example,
        /// 1 gives null, 5 gives 5 and 32767 gives null, and a null result means the keyword is not
        /// repeatable.
        /// </summary>
        private static short? GetMaxOccurs(IKeywordDefinition definition)
        {
            short? value = null;
            if (definition != null && definition.MaxOccurs < Int16.MaxValue && definition.MaxOccurs > 1)
            {
                value = (Int16)definition.MaxOccurs;
            }

            return value;
        }

        /// <summary>
        /// The definition must be a KKeyword at run time; otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        private static ushort? GetRule(IKeywordDefinition definition)
        {
            ushort? value = null;
            if (definition != null)
            {
                value = ((BRINEMEX.Keywords.KLinq.KKeyword)definition).Rule;
            }

            return value;
        }

        /// <summary>
        /// True only for a keyword with a single field whose type is Choice.
        /// </summary>
        private static bool IsKeywordAChoice(IKeywordDefinition definition)
        {
            if (definition != null && !definition.TypeField2.HasValue)
            {
                return definition.TypeField1 == KeywordDataType.Choice;
            }

            return false;
        }

        /// <summary>
        /// Requires the keyword to be its group's header and the group type to be 'G'.
        /// </summary>
        private static bool IsKeywordHeadOfGroup(IKeywordDefinition definition)
        {
            return definition != null && definition.Group != null && definition.Group.GroupHeader == definition && definition.Group.GroupType == 'G';
        }

        /// <summary>
        /// Repeatable exactly when GetMaxOccurs returns a value, since that value is always above
        /// 1.
        /// </summary>
        private static bool IsKeywordRepeatable(IKeywordDefinition definition)
        {
            var v = GetMaxOccurs(definition);
            return v != null && v.Value > 1;
        }

        /// <summary>
        /// True when the keyword is marked compulsory. In Personal mode a fixed list of keyword IDs
        /// is also treated as required. Like GetRule, this casts to KKeyword.
        /// </summary>
        private bool IsKeywordRequired(IKeywordDefinition definition)
        {
            bool value = false;
            if (definition != null)
            {
                value = ((BRINEMEX.Keywords.KLinq.KKeyword)definition).IsCompulsory;
                if (!value && TaxMode == TaxTypeEnum.Personal)
                {
                    int kWordID = definition.KeywordID;
                    if ((kWordID == 102 || kWordID == 103 || kWordID == 108 || kWordID == 701 || kWordID == 702 || kWordID == 703 || kWordID == 704 || kWordID == 705))
                    {
                        value = true;
                    }
                }
            }

            return value;
        }

        #endregion Support Methods

        /// <summary>
        /// The field indexes the structure-only RecurseKeywordDefinition iterates, each turned into
        /// a value when the keyword defines a type for it.
        /// </summary>
        private byte[] fields = { 1, 2 };
        /// <summary>
        /// {0} is the choice field index and {1} is the other-text enum value. The resulting
        /// expression sets the visibility of the value at index 0.
        /// </summary>
        private const string _OtherFieldVisibilityExpressionFormat = "SET(#.0.IsVisible, #.{0}.Value=={1})";
    }
}
