namespace BRINEMEX.Factory
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Linq;
   using System.Xml;
   using System.Xml.Linq;
   using System.Xml.Schema;

   using BRINEMEX.Infrastructure;
   using BRINEMEX.Infrastructure.Enums;
   using BRINEMEX.Infrastructure.Interfaces;
   using BRINEMEX.Infrastructure.Interfaces.Library;
   using BRINEMEX.Infrastructure.Keywords;
   using BRINEMEX.Factory.Builders;
   using BRINEMEX.Factory.Helpers;
   using BRINEMEX.Factory.Objects;
   using BRINEMEX.Factory.Source;
   using BRINEMEX.Utilities;
   using BRINEMEX.Utilities.Tools;


   public class NxglFactory : ITaxContext, ILibraryStoreFactory
   {
      #region Constants
      // Set this value to the maximum length in characters you want to see each description for each language version.
      private const int EnumDescription = 150;

      private const string schemaResource = "Resource";
      private const string schemaGLOBALS = "GLOBALS";
      private const string schemaTOC = "TOC";
      private const string schemaXIGL = "XIGL";

      private const string extXML = ".xml";
      private const string extQC = "-QC";

      private const string resourceFile = "_resource";
      private const string tocFile = "_toc";
      private const string globalFile = "_global";
      private const string setFile = "_set";
      private const string structureFile = "_structure";
      #endregion
      #region Static Declarations
      private static IXmlProvider xGetXml = new XmlProvider();

      private static string[] mandatory = new string[] { "name", "identifier", "date", "app", "lic", "lang", "mode"};
      #endregion

      #region Private Members
      private TaxTypeEnum taxType;
      private short taxYear;

      private XmlSchemaSet resourceSchema = new XmlSchemaSet();
      private XmlSchemaSet globalSchema = new XmlSchemaSet();
      private XmlSchemaSet tocSchema = new XmlSchemaSet();
      private XmlSchemaSet xiglSchema = new XmlSchemaSet();

      private string schemaRoot = System.IO.Path.Combine(Infrastructure.ConfigValues.Instance.SchemaRootPath, "{0}.xsd");

      private IDictionary<string, IPageIndexBuilder> indexPageBuilder;
      private IDictionary<string, ITocIndexBuilder> indexTocBuilder;
      private IDictionary<string, IResourceVariable> indexVarsBuilder;

      private static string xmlpath = null;

      private ValidationEventHandler XmlEventHandler = new ValidationEventHandler(ValidationCallBack);
      #endregion
      #region Constructor

      public NxglFactory(BRINEMEX.Infrastructure.Enums.TaxTypeEnum taxType, short taxYear)
      {
         this.taxType = taxType;
         this.taxYear = taxYear;

         resourceSchema.Add(null, string.Format(schemaRoot, schemaResource));
         globalSchema.Add(null, string.Format(schemaRoot, schemaGLOBALS));
         tocSchema.Add(null, string.Format(schemaRoot, schemaTOC));
         xiglSchema.Add(null, string.Format(schemaRoot, schemaXIGL));
      }
      #endregion
      #region Properties
      public TaxTypeEnum TaxMode { get { return taxType; } }
      public TaxYear Year { get { return (TaxYear)taxYear; } }
      public LanguageEnum Language { get { return LanguageEnum.None; } }
      #endregion
      #region Public Methods

      public ILibraryStore BuildLibrary(IFactoryContext context = null)
      {
         string rootPath = System.IO.Path.Combine(Infrastructure.ConfigValues.Instance.RootPath, schemaXIGL);

         if (!System.IO.Directory.Exists(rootPath))
         {
            ExceptionReporter.ReportException(1, new DirectoryNotFoundException());
         }

         // With no context given, keywords are loaded and registered with IDT before any file is
         // parsed, since the parsers may look them up.
         if (context == null)
         {            
            var kwds = KeywordDictionaryFactory.LoadAll(this);

            context = new FactoryContext(kwds, new StructureLive(null));

            IDT.SetKeywordDictionary(kwds);            
         }

         /****I/O doing things NOW*****/
         indexPageBuilder = new Dictionary<string, IPageIndexBuilder>();
         indexTocBuilder = new Dictionary<string,ITocIndexBuilder>();
         indexVarsBuilder = new Dictionary<string, IResourceVariable>();

         List<IGlobalItem> globals = new List<IGlobalItem>();
         ITocLive toc = new TocLive(null, default(TocType), 0);         

         // Our structure root node differs from the others in that it does not depend on the file "structure.xml" as itsown data source.         
         foreach (var structKey in Enum.GetValues(typeof(StructureKey)))
         {
            // Adds a root structure item for each StructureKey that the context does not already
            // hold, so a context passed in by the caller is never given duplicates.
            if (!context.Structure.Children.Any(q => IDT.CompareIdentPart(q.ID, PartKey.Structure, (int)structKey)))
            {
               var relevance = RelevanceBuilder.AddEnum(StructureType.Litany);
               relevance = relevance.NotStructures(new StructureType[] { default(StructureType) });
               context.Structure.AddChild(new StructureItem(IDT.FromSingle(IdentifierType.Structure, PartType.One, PartKey.Structure, (int)structKey),
                  null, relevance, Enumerable.Empty<IStructureItem>()));
            }
         }

         context.Structure.AddChild(new StructureItem(IDT.FromSingle(IdentifierType.Structure, PartType.Zero, PartKey.Xigl, "form"), 
            null, null, Enumerable.Empty<IStructureItem>()));

         AppendSourceFolder(rootPath, globals, toc, context.Structure, context);

         // Global keys are matched without regard to case. Each missing required global is
         // reported separately, after all folders have been read.
         foreach (var m in mandatory)
         {
            if (!globals.Any(q => string.Compare(q.Key, m, ignoreCase : true) == 0))
            {
               ExceptionReporter.ReportException(1, new XiglParseException("The global variable " + m + " is required by the system."));
            }
         }

         //This is where we associate the data items to the page.
         foreach (var key in indexPageBuilder.Keys)
         {
            // Only the layouts of the first language added are used, so every language version of
            // a page is expected to carry the same identifiers. Every page has at least one
            // layout, because each is built for all languages except None.
            indexPageBuilder[key].Identifiers = AppendIdentifiers(indexPageBuilder[key].Layouts.Values.First().Layouts);
         }

         foreach (var key in indexTocBuilder.Keys)
         {
            // Works over a snapshot of Pages, because AssociatePage may change that collection
            // during the loop.
            foreach (var link in indexTocBuilder[key].Pages.ToArray())
            {
               if (indexPageBuilder.ContainsKey(link.Page))
               {
                  indexTocBuilder[key].AssociatePage(link, indexPageBuilder[link.Page].Identifiers);
               }
               // A "-QC" page is stored under its own key, so the Quebec variant's identifiers are
               // linked to the same contents entry as the base page.
               if (indexPageBuilder.ContainsKey(link.Page + extQC))
               {
                  indexTocBuilder[key].AssociatePage(link, indexPageBuilder[link.Page + extQC].Identifiers);
               }
            }
         }

         TocFactory.AssignIndexs(toc.Children);

         ILibraryStore store = new LibraryStore(taxType, taxYear, GlobalFactory.ReadOnlyGlobals(globals),
            TocFactory.ReadonlyCollection(toc.Children), StructureFactory.ReadonlyCollection(context.Structure.Children),
            TocFactory.ReadonlyPageIndex(indexPageBuilder), TocFactory.ReadonlyTocIndex(indexTocBuilder), indexVarsBuilder, 
            Enumerable.Empty<Identifier>())
         {
            KeywordDictionary = context.VR
         };

         StoreValidator.ValidateStore(store);

         if (taxType == TaxTypeEnum.T1)
         {
            //Build the string.
            System.Text.StringBuilder build;
            //Will be the entire copy of the string.
            string concat;
            foreach (LanguageEnum lang in Enum.GetValues(typeof(LanguageEnum)))
            {
               if (lang == LanguageEnum.None) { continue; }

               build = new System.Text.StringBuilder();
               foreach (int key in context.EnumCollections.Keys)
               {
                  build.Append(string.Format("#ENUM {0}", key));
                  build.Append(Environment.NewLine);
                  foreach (var l in context.EnumCollections[key])
                  {
                     //We need to convert this to an iteratable string.
                     var text = l.Value.ContainsKey(lang) ? l.Value[lang] : "";

                     //Fill this with spaces to make it look like the Dynamic IV
                     while (text.Length < EnumDescription) { text += "    "; }
                     // Pads with four spaces per step until the text reaches EnumDescription (150)
                     // characters, then cuts it to exactly 150, so every "#&" marker lines up in
                     // one column. A 10-character description becomes 150 characters, and a
                     // 200-character one loses its last 50.
                     text = text.Substring(0, EnumDescription);
                     build.Append(string.Format("{0} #& {1}", text, l.Key));
                     //Format: #ENUM then all children followed by ## and a newline.  A blank line between enums.                     
                     build.Append(Environment.NewLine);
                  }
                  build.Append("##");
                  build.Append(Environment.NewLine);
                  build.Append(Environment.NewLine);
               }
               concat = build.ToString();

               // One file per language, named "t1enumw" plus the first letter of the lower-cased
               // language name. Two languages that share a first letter would write to the same
               // file, and the later one would replace the earlier.
               using (var stream = System.IO.File.Create(System.IO.Path.Combine(Infrastructure.ConfigValues.Instance.RootPath, "t1enumw" + lang.ToString().ToLower()[0])))
               {
                  var temp = System.Text.Encoding.UTF8.GetBytes(concat);
                  //Just to make sure we have the actual beginning and the actual end.
                  stream.Write(temp, 0, temp.Length);
               }
            }
         }
         /***** END Doing Things ******/        
         return store;
      }

      //Recursive function that parses collection of Toc items into the legacy format.
      private void RecurseToc(System.Text.StringBuilder build, IEnumerable<ITocItem> items, IGlobalKeywordDictionary kwd)
      {
         if (items == null) { return; }

         string path;
         ITocIndexBuilder index;
         foreach (var item in items)
         {

            path = (string)IDT.GetVal(item.ID, PartKey.XiglHash);
            string type = null;
            switch (item.Type)
            {
               case TocType.GatePage: type = "GATEPAGE"; break;
               case TocType.Standard: type = "PAGE"; break;
            }
            // Ends all remaining siblings as well, not just this item, as soon as one item has no
            // hash, an unknown type, or no contents index.
            if (path == null || type == null || !indexTocBuilder.ContainsKey(path)) { return; }

            index = indexTocBuilder[path];
            //Normal toc links have only one entry; AutoCarry and AutoPartner use the same entry point for its 
            // two children.
            foreach (var p in index.Pages)
            {
               //There is no guarantee that the associated page exists in the library.
               var page = indexPageBuilder.ContainsKey(p.Page) ? indexPageBuilder[p.Page] : null;

               build.Append(string.Format("<{0}> {1}\n", type, p.Page));
               foreach (LanguageEnum lang in Enum.GetValues(typeof(LanguageEnum)))
               {
                  if (lang == LanguageEnum.None) { continue; }
                  if (!index.Labels.ContainsKey(lang)) { continue; }

                  //Build the TITLE string.
                  string title = "TITLE";
                  // English keeps the plain TITLE tag. Other languages add their initial in upper
                  // case, for example "TITLEF".
                  if (lang != LanguageEnum.English) { title += lang.ToString().Substring(0, 1).ToUpper(); }

                  build.Append(string.Format(" <{0}> {1} </{2}>\n", title, index.Labels[lang], title));
               }

               if (page != null)
               {
                  RecurseNodes(build, page.Identifiers, kwd);
               }
               build.Append(string.Format("</{0}>\n", type));
            }

            RecurseToc(build, item.Children, kwd);
         }
      }

      //Parse each node.
      private void RecurseNodes(System.Text.StringBuilder build, IEnumerable<IdentifierNode> nodes, IGlobalKeywordDictionary kwd, int level = 1)
      {
         if (nodes == null || !nodes.Any()) { return; }

         //Set a base indent for children nodes.
         string indent = "";
         // The indent is one space per level, so level 1 gives one space.
         while (indent.Length < level) { indent += " "; }         
         build.Append("\n");

         foreach (var node in nodes)
         {
            var tag = "KW";
            
            int? key = IDT.HasPart(node.GetID, PartKey.Keyword) ? (int?)IDT.GetVal(node.GetID, PartKey.Keyword) : null;
            int? group = IDT.HasPart(node.GetID, PartKey.Group) ? (int?)IDT.GetVal(node.GetID, PartKey.Group) : null;
            int? enums = IDT.HasPart(node.GetID, PartKey.Enum) ? (int?)IDT.GetVal(node.GetID, PartKey.Enum) : null;
            string text = null;

            if (key == null)
            {
               text = IDT.Print(node);
            }
            else
            {
               IKeywordDefinition def = null;
               if (group != null)
               {
                  tag = "GROUP";                  
                  var tempGroup = kwd.GetGroup((int)group);
                  if (tempGroup != null) { def = tempGroup.GroupHeader; }
               }
               // A group with no header falls back to the keyword's English definition. If neither
               // exists, the raw identifier is printed.
               if (key != null && def == null)
               {
                  def = kwd.GetKeyword((int)key, LanguageEnum.English);
               }
               if (def != null)
               {
                  text = def.Name;
               }
               else
               {
                  text = IDT.Print(node);
               }
            }

            build.Append(string.Format(indent + "<{0}> {1}", tag, text));
            if (enums != null)
            {
               build.Append(string.Format(" <ENUM> {0} </ENUM> ", ((int)enums).ToString()));
            }

            RecurseNodes(build, node.GetItems, kwd, level + 1);
            build.Append(string.Format("</{0}>\n", tag));
         }
         //This is a slightly devious hack, but we know for a fact that indent.Length has to be at least 1
         // So we can safely omit the first entry.
         build.Append(indent.Substring(1));
      }

      private IEnumerable<IdentifierNode> AppendIdentifiers(IEnumerable<ILayoutArea> layouts)
      {
         if (layouts == null) { return Enumerable.Empty<IdentifierNode>(); }

         List<IdentifierNode> ids = new List<IdentifierNode>();
         RecurseIdentifiers(ids, layouts);
         return ids;
      }

      private void RecurseIdentifiers(List<IdentifierNode> nodes, IEnumerable<ILayoutArea> layouts)
      {
         if (layouts == null) { return; }

         foreach (var child in layouts)
         {
            // A row with an ID becomes a node that holds its children. A row without an ID is
            // flattened into the current list.
            if (child.Type == LayoutType.Row)
            {
               if (child.ID != null)
               {
                  List<IdentifierNode> rows = new List<IdentifierNode>();
                  RecurseIdentifiers(rows, (child as ILayoutSection).Layouts);
                  nodes.Add(new IdentNode(child.ID, rows));
               }
               else
               {
                  RecurseIdentifiers(nodes, (child as ILayoutSection).Layouts);
               }
            }
            else
            {
               if (child.ID != null)
               {
                  nodes.Add(new IdentNode(child.ID, Enumerable.Empty<IdentifierNode>()));

                  // An enum field also records its base identifier, without the enum part, once
                  // per list, so the field can be found both with and without the enum value.
                  if (IDT.HasPart(child.ID, PartKey.Enum))
                  {
                     var baseID = IDT.FromSkipEnum(child.ID, 0);
                     if (!nodes.Any(q => IDT.Compare(q.GetID, baseID)))
                     {
                        nodes.Add(new IdentNode(baseID, Enumerable.Empty<IdentifierNode>()));
                     }
                  }
               }
            }
         }
      }

      #endregion

      #region Private Methods
      private static void ValidationCallBack(object sender, ValidationEventArgs args)
      {
         // Warnings mean no schema matched. They are reported at level 3, while errors are level 1
         // and include the file path.
         if (args.Severity == XmlSeverityType.Warning)
         {
            ExceptionReporter.ReportException(3, new XmlException("Warning: Matching schema not found.  No validation occurred." + args.Message), true);
         }
         else
         {
            //Override the msg value we normally get so we can debug in a pretty manner.
            ExceptionReporter.ReportException(1, new XmlSchemaException(xmlpath + ":" + args.Message));
         }
      }

      /// <summary>
      /// <para>This function iterates through a folder and appends the particular elements of data to the library.  The intended hierarchy
      /// of the folder structure is as follows: xml folder items can 'contain' other folders of those same items.  The way to parse 
      /// hierachies is to simply to call this function on itself after it encouters a directory.</para>
      /// <para>The arguments context, toc, and structure actually have backing data structures that this function mutates on the library.
      /// Another subtle point of note; globals is not and/or does not reference context.globals and structure is a library structure.
      /// </para>
      /// <para> Context holds information being generated on the fly by the program, what the current hierarchy folder and languages are
      /// used to create this library. iToc and iStructure bookmarks their respective items as the program burrows further and further
      /// down each directory tree.</para>
      /// </summary>
      /// <param name="folder"></param>
      /// <param name="globals"></param>
      /// <param name="toc"></param>
      /// <param name="structure"></param>
      /// <param name="context"></param>
      private void AppendSourceFolder(string folder, List<IGlobalItem> globals, ITocLive toc, IStructureItem structure, IFactoryContext context)
      {
         //Should this and subsequent directories house data sets, we need to keep track of them.
         Identifier setID = null;

         //Confirm that the source folder is indeed in the toc.
         //    For reasons of abstraction it is entirely possible to take input from a toc nested folder; if so, document the error- don't crash because of it.
         if (toc == null && !folder.Contains("_xigl"))
         {
            ExceptionReporter.ReportException(1, new Exception("No toc item found for folder: " + folder));
         }
         //Hitting a 'package' means there is no reason to continue if the directory doesn't exist.
         if (!Directory.Exists(folder))
         {
            ExceptionReporter.ReportException(1, new Exception("Specified directory does not exist: " + folder));
         }
         XDocument doc = null;
         //Do files first, appending all info therein, and then recurse source folders second.
         DirectoryInfo dInfo = new DirectoryInfo(folder);
         // Sorts entries by name so that files are read in a fixed order. That order matters for
         // "-QC" pages and for set files.
         var fileOrFolder = dInfo.GetFileSystemInfos().OrderBy(q => q.Name);

         foreach (var entry in fileOrFolder)
         {
            //Look for only XML files.
            if (entry.Attributes == FileAttributes.Directory || entry.Extension != extXML) { continue; }

            var constFileName = NameString(entry.Name);
            //Keep track of what page we're populating as we parse.
            context.PageName = constFileName;

            //Create an XDocument from the file
            xmlpath = System.IO.Path.Combine(folder, entry.Name);
            try
            {
               doc = XDocument.Load(xmlpath);
            }
            catch
            {
               // After a load failure doc is null. Any branch below that reads doc then throws
               // NullReferenceException, unless ReportException at level 1 itself stops the run.
               doc = null;
               ExceptionReporter.ReportException(1, new XmlException("The xml file " + xmlpath + " is improperly formatted."));
            }

            #region Resource File
            // Prefix checks use StartsWith, so "_resource2" also counts as a resource file.
            // Anything that matches no prefix is treated as a page.
            if (constFileName.StartsWith(resourceFile))
            {
               doc.Validate(resourceSchema, XmlEventHandler);

               var res = ResourceParser.BuildResources(doc.Root);
               foreach (var item in res)
               {
                  if (context.Resources.ContainsKey(item.Key))
                  {
                     ExceptionReporter.ReportException(5, new XiglParseException("The resource key has already been used: " + item.Key));
                  }
                  else
                  {
                     context.Resources.Add(item.Key, item);
                  }
               }
            }
            #endregion
            #region Toc File
            else if (constFileName.StartsWith(tocFile))
            {
               doc.Validate(tocSchema, XmlEventHandler);

               TocParser.RecurseTocXml(indexTocBuilder, toc, doc.Root, null);
            }
            #endregion
            #region Global File
            //Guaranteed to happen frequently
            else if (constFileName.StartsWith(globalFile))
            {
               doc.Validate(globalSchema, XmlEventHandler);

               globals.AddRange(GlobalParser.BuildGlobals(doc.Root));
            }
            #endregion
            #region Structure File
            else if (constFileName.StartsWith(structureFile))
            {
               var structs = StructureParser.BuildStructure(doc.Root, null);
               IStructureLive sl = structure as IStructureLive;

               // The new children can only be added to a live structure. A read-only item is
               // reported at level 2, and the loop below would then dereference null.
               if (sl == null)
               {
                  ExceptionReporter.ReportException(2, new XiglParseException("Unable to edit the structure collection to append data items in: " + folder));
               }

               foreach (var child in structs)
               {
                  sl.AddChild(child);
               }
            }
            #endregion
            #region Set Extraction
            else if (constFileName.StartsWith(setFile))
            {
               //Unlike the other files, this file is formatted with the toc containing a single attribute, which is basically composed of
               // a Toc Group<page> identifier standing in for the structure- so we're going to strip this out and parse it seperately.
               string xml = new System.IO.StreamReader(xmlpath).ReadLine();
               var temp = XElement.Parse(xml);

               setID = XiglParser.GroupFromAttribute(temp.Attribute("id"), null, context);
               context.OpenGroup(setID);

               IStructureItem item = structure.Children.FirstOrDefault(q => IDT.CompareParts(q.ID, setID));
               if (item == null)
               {
                  ExceptionReporter.ReportException(3, new XiglParseException("Unable to locate the set group: " + IDT.Print(setID)));
               }

               // The key is the folder's contents hash. If that hash is not in indexTocBuilder,
               // the indexer throws.
               if (toc != null) { indexTocBuilder[IDT.PrintVal(toc.ID, PartKey.XiglHash)].SetIdentifiers(new List<IdentifierNode> { new IdentNode(setID, null) }); }

               //Good to go, now we're going to change the structure point.
               structure = item;
            }
            #endregion
            #region 2016 File
            else if (indexPageBuilder.ContainsKey(constFileName))
            {
               ExceptionReporter.ReportException(3, new XiglParseException("A page already exists with id: " + constFileName), true);
            }
            else
            {
               doc.Validate(xiglSchema, XmlEventHandler);

               //Append lawfile
               IPageIndexBuilder page = new PageIndexBuilder();

               if (constFileName.EndsWith(extQC))
               {
                  page.QuebecVaries = true;
                  // Raises QuebecVaries on the base page. This needs the base page to be in
                  // indexPageBuilder already; files are read in name order, so "X" comes before
                  // "X-QC" in the same folder. If the base file is missing, the indexer throws
                  // KeyNotFoundException.
                  indexPageBuilder[constFileName.Replace(extQC, "")].QuebecVaries = true;
               }

               // The page is parsed once for each language except None. context.Language controls
               // which text CreatePage chooses.
               foreach (LanguageEnum lang in Enum.GetValues(typeof(LanguageEnum)))
               {
                  if (lang == LanguageEnum.None) { continue; }                  
                  context.Language = lang;

                  ILayoutSection pageLayout = XiglParser.CreatePage(doc.Root, context);
                  
                  page.AddLayout(lang, pageLayout);
               }

               indexPageBuilder.Add(constFileName, page);

            }
            #endregion
         }

         // Resets the language so the subfolder walk does not inherit the last language used for a
         // page.
         context.Language = LanguageEnum.None;
         //Parse each folder we encounter recursively; appending info to the decided structures as we go.         
         foreach (var dir in Directory.GetDirectories(folder))
         {
            string key = NameString(dir);

            //Compare the key to each child of the toc; if no match was
            // found no toc item is passed on.
            AppendSourceFolder(dir, globals, toc == null ? null :
               toc.Children.FirstOrDefault(q => IDT.CompareParts(q.ID, IDT.Parse("@" + key))) as ITocLive,
               structure, context);
         }

         // Closes the group opened by a set file in this folder only after every subfolder has
         // been processed, so nested folders stay inside the set. If no set file was found, setID
         // is null.
         context.CloseGroup(setID);
      }

      private string NameString(string input)
      {
         //Create two generic names
         string interName = input.Replace("\\", "/");
         // Keeps only the last path segment, after turning backslashes into slashes, and then
         // removes the last extension. For "a\b\page.v1.xml" this gives "page.v1".
         interName = interName.Substring(interName.LastIndexOf('/') + 1);
         var n = interName.LastIndexOf('.');

         if (n >= 0)
         {
            return interName.Substring(0, n);
         }
         else
         {
            return interName;
         }
      }

      #endregion
   }
}
