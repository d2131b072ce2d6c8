/*
 * Loads and caches one library store per tax type and year, and serves it to callers from then on.
 * GetStore either unpacks a packaged content file or, when running as the compiler, builds the
 * store from source, adds help, service, drilldown and rule set data, and copies the keyword files
 * into a build folder. Each finished store goes into Library first and then into the lookup of
 * pair hashes, so a hash in lookup always has its store in Library. IsSupported and
 * GetSupportedYears answer from that cache and from the content files in the root folder. In debug
 * runs the nested Analysis class traces structural checks in the background, and ReportAnalysis
 * renders the table of contents as a text map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Factory.Source;
using BRINEMEX.Factory.Source.Vrgl;
using BRINEMEX.Factory.Source.Nxgl;
using BRINEMEX.Factory.Wigl;
using BRINEMEX.Factory.Xigl;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory
{
    /// <summary>
    /// Factory for building and retrieving the loaded library.
    /// </summary>
    public static class StoreFactory
    {
        /// <summary>
        /// Outer lock held for the whole load of a missing store, so only one thread builds while
        /// others wait. GetStore takes it before lockLibrary, never after.
        /// </summary>
        private static readonly Object lockLookup = new Object();
        /// <summary>
        /// Keys are the hash of a tax type and year pair. A key is present only once its store has
        /// been added to Library.
        /// </summary>
        private static readonly Dictionary<int, Int16> lookup = new Dictionary<int, Int16>();

        /// <summary>
        /// Guards Library and every read or write of lookup. The load path takes it nested inside
        /// lockLookup.
        /// </summary>
        private static readonly Object lockLibrary = new Object();
        /// <summary>
        /// Cached stores, searched by type and year. Loaded and built stores are both added here,
        /// and none is ever removed.
        /// </summary>
        private static readonly List<ILibraryStore> Library = new List<ILibraryStore>();

        /// <summary>
        /// Maps a type, year and file name to an XML path and reads that file. The compiler path
        /// uses it for help, service, drilldown and rule set data.
        /// </summary>
        private static IXmlProvider xGetXml = new XmlProvider();

        #region Factory and Loading

        /// <summary>
        /// Factory getter, returns a loaded library stores that match the tax type and year.
        /// This will call the necessary loading methods if the library store's Structure has
        /// not already been populated.
        /// </summary>
        /// <param name="type">The tax type associated with the desired library store.</param>
        /// <param name="year">The tax year associated with the desired library store.</param>
        /// <returns>An instance of ILibraryStore that has associated Keywords, Tables, and TOC. Structure is shallow referenced pointers.</returns>
        public static ILibraryStore GetStore(TaxTypeEnum type, Int16 year)
        {
            lock (lockLibrary)
            { // lookup under lockLibrary only, which guards both lookup and Library
                // Fast path without taking lockLookup: a hit in lookup means the store was already
                // added to Library under lockLibrary, so the search below finds it. The year is
                // kept as the value, but only the key is ever read.
                var hash = LibraryStore.GetHashCode(type, year);
                // A miss here falls through to the slow path below, which takes lockLookup first
                // and lockLibrary second.
                if (lookup.ContainsKey(hash))
                {
                    return Library.FirstOrDefault(q => q.TaxType == type && q.TaxYear == year);
                }
            }
            // Stays null only until one of the branches below assigns it, and is returned after
            // both locks are released.
            ILibraryStore store = null;
            lock (lockLookup)
            {
                // Checked again under lockLookup because another thread may have finished loading
                // this pair between the first check and taking the lock.
                var hash = LibraryStore.GetHashCode(type, year);
                // A hit here means another thread finished this pair while this one waited on
                // lockLookup.
                if (lookup.ContainsKey(hash))
                {
                    return Library.FirstOrDefault(q => q.TaxType == type && q.TaxYear == year);
                }
                lock (lockLibrary)
                {
                    // A non-compiler run never builds from source. It takes the packaged store, or
                    // the placeholder when no package opens.
                    if (!ConfigValues.Instance.IsCompiler)
                    { // Load from serialized and compressed .zip file
                        // When OpenContentData returns null, a LibraryStoreNull for the pair is
                        // cached in its place, so later calls get the placeholder without opening
                        // the file again.
                        store = ContentData.OpenContentData(type, year) ?? new LibraryStoreNull(type, year);
                        // DDM content is loaded only into a real store; the LibraryStoreNull
                        // fallback is cached as it is. A null build path means no build output
                        // folder.
                        if (store is LibraryStore) DDMFactory.LoadDDMContent((LibraryStore)store, null);
                        Library.Add(store);
                        // Added to lookup only after Library.Add, so a reader that sees
                        // the hash can already find the store in Library.
                        lookup.Add(hash, year);
                        return store;
                    }
                    // Load from source knowledge library and ddm data
                    var keywordDictionary = KeywordDictionaryFactory.LoadAll(new TaxContext(type, year, default(LanguageEnum)));
                    // The context starts with an empty live structure. Help resources gathered
                    // below are added to its Resources before the store is built from it.
                    IFactoryContext context = new FactoryContext(keywordDictionary, new StructureLive(null, default(Int16?), null, null, null, null, null));
                    IDT.SetKeywordDictionary(keywordDictionary); // need to do this here before any identifier is dereferenced.
                    ArticleFactory articlesfactory = new ArticleFactory(ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear);
                    // Distinct drops enum names that share a value, so each language is processed
                    // once.
                    foreach (LanguageEnum item in Enum.GetValues(typeof(LanguageEnum)).Cast<LanguageEnum>().Distinct())
                    {
                        string key = null;
                        // The language whose value is zero gets no help resources. Every other
                        // language builds its articles.
                        if (item != 0)
                        {
                            foreach (var article in articlesfactory.BuildArticles(item, true))
                            {
                                // The key is the article's help reference, or its ID when it has
                                // none, followed by "_HLP_" and the first letter of the
                                // upper-cased language name. For example, a help reference "T1" in
                                // English gives "T1_HLP_E".
                                key = string.Format(
                                    "{0}_HLP_{1}",
                                    article.MetaData.FirstOrDefault(q => q.Data == MetaEnum.HelpHref)?.Value ?? article.ID,
                                    item.ToString().ToUpper()[0]); ;
                                context.Resources.Add(key, new ResourceItem(key, ValType.Text, ArticleFactory.FormatForXigl(article.Content.Serialize())));
                            }
                        }
                    }

                    // Picks the source format factory from configuration and the tax type. See
                    // GetStoreFactory.
                    var storeFactory = GetStoreFactory(type, year);

                    store = storeFactory.BuildLibrary(context);
                    var lstore = store as LibraryStore;
                    // Every step after the build reads or sets members of LibraryStore, so any
                    // other store type stops the load here with an exception. Nothing is cached
                    // and both locks are released.
                    if (lstore == null)
                    {
                        throw new ArgumentException();
                    }

                    // Build output goes to a "build" folder under the root path, which is created
                    // when it is missing.
                    var build = Path.Combine(ConfigValues.Instance.RootPath, "build");
                    if (!Directory.Exists(build)) Directory.CreateDirectory(build);
                    // A failure while loading DDM content is reported under code 2 and the build
                    // continues without it.
                    try
                    {
                        DDMFactory.LoadDDMContent(lstore, build);
                    }
                    catch (Exception e)
                    {
                        ExceptionReporter.ReportException(2, e, ConfigValues.Instance.IsDebug);
                    }

                    // Both file names come from the same type and year and differ only in
                    // language. They are used for the source path under the root and for the
                    // destination in the build folder.
                    var fn1 = KeywordDictionaryFactory.GetKeywordDictionaryFileName(TaxContext.Create(store.TaxType, store.TaxYear, LanguageEnum.English));
                    var fn2 = KeywordDictionaryFactory.GetKeywordDictionaryFileName(TaxContext.Create(store.TaxType, store.TaxYear, LanguageEnum.French));
                    var writeEnglishKeywordFile = Path.Combine(build, fn1);
                    var writeFrenchKeywordFile = Path.Combine(build, fn2);

                    // File.Copy without overwrite throws when the destination already exists. The
                    // exception ends the whole try, so a failed English copy also skips the French
                    // copy, and both paths are reported under code 3.
                    try
                    {
                        if (File.Exists(Path.Combine(ConfigValues.Instance.RootPath, fn1)))
                        {
                            File.Copy(Path.Combine(ConfigValues.Instance.RootPath, fn1), writeEnglishKeywordFile);
                            var fi = new FileInfo(writeEnglishKeywordFile);
                            // Clears the read-only attribute on the copied file.
                            fi.IsReadOnly = false;
                        }

                        if (File.Exists(Path.Combine(ConfigValues.Instance.RootPath, fn2)))
                        {
                            File.Copy(Path.Combine(ConfigValues.Instance.RootPath, fn2), writeFrenchKeywordFile);
                            var fi = new FileInfo(writeFrenchKeywordFile);
                            fi.IsReadOnly = false;
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionReporter.ReportException(3, new Exception("Unable to copy resource files: " + writeEnglishKeywordFile + " and " + writeFrenchKeywordFile + "\n" + e.Message), true);
                    }

                    // Each of the following sections runs only when the built store left that part
                    // empty, so data supplied by the source factory is kept.
                    if (lstore.HelpObjects == null)
                    {
                        // load and populate Help & Definitions for keywords
                        var helpPath = xGetXml.MapXmlPath(type, year, default(LanguageEnum), "help.xml");
                        var helpContainer = xGetXml.XmlElem(helpPath, true, true, "UTF-8");
                        lstore.HelpObjects = HelpParser.BuildHelp(helpContainer);
                    }

                    if (lstore.ServiceObjects == null)
                    {
                        // load and populate Service Centre information
                        var servicePath = xGetXml.MapXmlPath(type, year, default(LanguageEnum), "service.xml");
                        var serviceContainer = xGetXml.XmlElem(servicePath, true, true, "UTF-8");
                        lstore.ServiceObjects = ServiceParser.BuildService(serviceContainer);
                    }

                    // Drilldown is stored as a table of contents entry under the fixed key
                    // "DRILLDOWN" rather than in a property of its own.
                    if (!lstore.TocIndex.ContainsKey("DRILLDOWN"))
                    {
                        var drilldownPath = xGetXml.MapXmlPath(type, year, default(LanguageEnum), "drilldown.xml");
                        // This file is read as ISO-8859-1, while help, service and rule set files
                        // are read as UTF-8.
                        var drilldownContainer = xGetXml.XmlElem(drilldownPath, true, true, "ISO-8859-1");
                        IEnumerable<IdentifierNode> drilldownList = Enumerable.Empty<IdentifierNode>();
                        try
                        {
                            // A parse failure is reported and leaves the list empty. The DRILLDOWN
                            // entry is still added, so this block does not run twice for the
                            // store.
                            drilldownList = DrilldownParser.BuildDrilldownNodes(drilldownContainer);
                        }
                        catch (Exception ex)
                        {
                            ExceptionReporter.ReportException(3, ex, true);
                        }
                        // The entry carries only identifier nodes. Its page links and both
                        // language dictionaries are empty.
                        lstore.TocIndex.Add("DRILLDOWN", new TocIndex("DRILLDOWN", drilldownList, new List<IPageLink>(), new Dictionary<LanguageEnum, string>(), new Dictionary<LanguageEnum, string>()));
                    }

                    if (lstore.RuleSets == null)
                    { // Load RuleSet info
                        var rulePath = xGetXml.MapXmlPath(type, year, default(LanguageEnum), "rulesets.xml");
                        var ruleContainer = xGetXml.XmlElem(rulePath, true, true, "UTF-8");
                        lstore.RuleSets = RuleSetParser.BuildRuleSets(ruleContainer);
                    }

                    // Debug runs start the background structural analysis and build the text
                    // report before the store is cached.
                    if (ConfigValues.Instance.IsDebug)
                    {
                        Analysis.DoStructuralAnalysis(store);
                        ReportAnalysis(store);
                    }

                    // The built store is cached like a loaded one, so it is built once.
                    Library.Add(store);
                    // This Add follows Library.Add for the same reason as in the packaged branch
                    // above.
                    lookup.Add(hash, year);
                }
            }
            return store;
        }

        #endregion


        /// <summary>
        /// Return flag indicating whether or not an ILibraryStore would be created,
        /// without actually having to creating it before regarding program flow.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public static Boolean IsSupported(TaxTypeEnum type, Int16 year)
        {
            // Reads lookup under lockLibrary, which waits for a store that another thread is loading.
            var hash = LibraryStore.GetHashCode(type, year);
            // Taking lockLibrary makes this check wait while another thread is loading a store.
            lock (lockLibrary) { if (lookup.ContainsKey(hash)) { return true; } }
            // Otherwise the answer depends only on whether the packaged content file for the pair
            // exists. A cached placeholder store counts as supported.
            if (File.Exists(Path.Combine(ConfigValues.Instance.RootPath, ContentData.GetFileName(type, year)))) { return true; }
            return false;
        }

        /// <summary>
        /// Given a Tax Type, return a list of all distinct years available for that Tax Type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IEnumerable<Int16> GetSupportedYears(TaxTypeEnum type)
        {
            // The HashSet collapses duplicate years from several files matching the pattern.
            var years = new HashSet<Int16>();
            try
            {
                // Only the top level of the root path is searched. If enumeration fails, the set
                // stays as it is and no exception reaches the caller.
                foreach (var file in Directory.EnumerateFiles(ConfigValues.Instance.RootPath, ContentData.GetFilePattern(type), SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        // A file whose year cannot be read is skipped.
                        var year = ContentData.GetYearFromFile(file);
                        years.Add(year);
                    }
                    catch { }
                }
            }
            catch { } // Don't blow up if user's desktop has been jumbled up
            // The current tax year is always supported.
            if (type != TaxTypeEnum.ECTIN && years.Count > 0)
            {
                // For example, files for 2021 and 2022 give 2021, 2022 and 2023. No year is added
                // when no file matched, and none for ECTIN.
                years.Add((Int16)(years.Max() + 1));
            }
            // A year of zero is removed before sorting, and the result comes back in ascending
            // order.
            return years
                .Where(q => q != 0)
                .OrderBy(x => x);
        }

        /// <summary>
        /// Chooses which source format builds the store. An explicit LibrarySource setting wins,
        /// and UseTypeDefault maps the tax type to a source.
        /// </summary>
        private static ILibraryStoreFactory GetStoreFactory(TaxTypeEnum type, Int16 year)
        {
            var actualSource = ConfigValues.Instance.LibrarySource;
            // With UseTypeDefault, ECTIN uses the Nxgl static source, CorpTax uses the XML source,
            // and IndTax and any other type use the HTML source.
            if (actualSource == LibrarySourceEnum.UseTypeDefault)
            {
                switch (type)
                {
                    case TaxTypeEnum.ECTIN: actualSource = LibrarySourceEnum.NxglStatic; break;
                    case TaxTypeEnum.CorpTax: actualSource = LibrarySourceEnum.XmlSource; break;
                    case TaxTypeEnum.IndTax:
                    default: actualSource = LibrarySourceEnum.HtmlSource; break;
                }
            }

            ILibraryStoreFactory storeFactory = null;
            // HtmlSource and any value without its own case build a VrFactory.
            switch (actualSource)
            {
                case LibrarySourceEnum.WxglCab: storeFactory = new WiglFactory(type, year); break;
                case LibrarySourceEnum.XmlSource: storeFactory = new XiglFactory(type, year); break;
                case LibrarySourceEnum.NxglStatic: storeFactory = new NxglFactory(type, year); break;
                default: storeFactory = new VrFactory(type, year); break;
            }
            // If it's an IN desired, Always create Nxgl 
            if (ConfigValues.Instance.LibrarySource == LibrarySourceEnum.NxglStatic)
            {
                storeFactory = new NxglFactory(type, year);
            }
            return storeFactory;
        }

        /// <summary>
        /// Runs the debug structural checks of a store against its keyword dictionary and writes
        /// the findings to the "StructuralAnalysis" trace source.
        /// </summary>
        internal static class Analysis
        {
            /// <summary>
            /// Printed labels for identifiers, shared by all runs. The first label stored for an ID
            /// is kept, and its text is computed only when a message first reads it.
            /// </summary>
            private static readonly ConcurrentDictionary<Identifier, Lazy<String>> ids = new ConcurrentDictionary<Identifier, Lazy<String>>();
            /// <summary>
            /// Analysis only runs when this source has at least one listener, as checked in
            /// DoStructuralAnalysis.
            /// </summary>
            private static readonly TraceSource _TRACE = new TraceSource("StructuralAnalysis");

            /// <summary>
            /// Calls to this method are compiled only where the TRACE symbol is defined. Elsewhere
            /// the call in GetStore disappears.
            /// </summary>
            [Conditional("TRACE")]
            internal static void DoStructuralAnalysis(ILibraryStore store)
            {
                if (store == null || !ConfigValues.Instance.IsDebug || _TRACE.Listeners.Count <= 0)
                {
                    return;
                }
                // The walk runs on a task that nobody awaits, so GetStore returns without waiting.
                // Its findings appear only in the trace output.
                Task.Factory.StartNew(() => DoStructuralAnalysis(store.AllStructure, store.KeywordDictionary));
            }

            /// <summary>
            /// Walks every top-level structure item with no parent, so each one with a type part is
            /// checked as a group. The elapsed time is traced even when structure or dictionary is
            /// null.
            /// </summary>
            private static void DoStructuralAnalysis(IEnumerable<IStructureItem> structure, Infrastructure.Keywords.IKeywordDictionary keywordDictionary)
            {
                _TRACE.TraceInformation("Structural analysis in progress...");
                Stopwatch sw = Stopwatch.StartNew();
                if (structure == null)
                {
                    _TRACE.TraceInformation("Structure is null");
                }
                else if (keywordDictionary == null)
                {
                    _TRACE.TraceEvent(TraceEventType.Critical, 1, "KeywordDictionary is null");
                }
                else
                {
                    foreach (var item in structure)
                    {
                        AnalyzeItem(null, item, keywordDictionary);
                    }
                }
                sw.Stop();
                _TRACE.TraceInformation("Structural analysis completed. Elapsed {0}.", sw.Elapsed);
            }

            /// <summary>
            /// Recursive check of a single item. A group whose checks fail does not descend into
            /// its children, while a subgroup descends without checks. Items classed as 'X' are
            /// skipped, and nothing below them is visited.
            /// </summary>
            private static void AnalyzeItem(IStructureItem parentItem, IStructureItem item, Infrastructure.Keywords.IKeywordDictionary keywordDictionary)
            {
                if (item == null || keywordDictionary == null)
                {
                    return;
                }
                char taxItemType = GetTaxItemType(parentItem, item);
                switch (taxItemType)
                {
                    case 'G':
                        {
                            // GetOrAdd stores this plain label only if the ID has none yet, so the
                            // label shown may be one cached earlier.
                            Lazy<string> itemPrint = ids.GetOrAdd(item.ID, new Lazy<string>(() => IDT.Print(item.ID)));
                            int groupID = GetGroupID(item);
                            // GetGroupID maps zero and negative values to 0, so this catches both
                            // a missing and an invalid group part.
                            if (groupID <= 0)
                            {
                                _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0}' has no group ID", itemPrint.Value);
                                break;
                            }
                            var group = keywordDictionary.GetGroup(groupID);
                            if (group == null)
                            {
                                _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0}' is not in the dictionary", itemPrint.Value);
                                break;
                            }
                            var groupHeader = group.GroupHeader;
                            if (groupHeader == null)
                            {
                                _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0}' defintion has no group header", itemPrint.Value);
                                break;
                            }
                            // The item's own keyword part must equal the dictionary's group header
                            // keyword. A mismatch is only informational, but it still stops the
                            // walk into the children.
                            if (GetGroupHeaderID(item) != groupHeader.KeywordID)
                            {
                                _TRACE.TraceInformation("'{0}', definition says group header is '{1}' aka '{2}'", itemPrint.Value, groupHeader.KeywordID, groupHeader.Name);
                                break;
                            }
                            foreach (var child in item.Children)
                            {
                                AnalyzeItem(item, child, keywordDictionary);
                            }
                            break;
                        }
                    case 'S':
                        {
                            foreach (var child in item.Children)
                            {
                                AnalyzeItem(item, child, keywordDictionary);
                            }
                            break;
                        }
                    case 'K':
                        {
                            int keywordID = GetKeywordID(item);
                            if (keywordID <= 0)
                            {
                                _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0}' has no keyword ID", IDT.Print(item.ID));
                                break;
                            }
                            var definition = keywordDictionary.GetKeyword(keywordID);
                            if (definition == null)
                            {
                                _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0}' is not in the dictionary", IDT.Print(item.ID));
                                break;
                            }
                            // Unlike the group case, this label includes the keyword name. It is
                            // cached only if the ID has no label yet.
                            Lazy<string> itemPrint = ids.GetOrAdd(item.ID, new Lazy<string>(() => IDT.Print(item.ID) + " aka '" + definition.Name + "'"));
                            if (IDT.HasPart(item.ID, PartKey.Enum))
                            {
                                // Keyword items are expected to have no enum part. The message
                                // prints the enum value as "E*" followed by its integer.
                                _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0}' has unexpected Enum in identifier '{1}'.", itemPrint.Value, $"E*{(int)IDT.GetVal(item.ID, PartKey.Enum)}");
                            }
                            if (item.Children.Any())
                            {
                                _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0}' has children even though it is a keyword", itemPrint.Value);
                            }
                            var maxOccurs = item.MaxOccurs;
                            // Only flagged when the item sets MaxOccurs and it exceeds the
                            // definition. A smaller or missing value passes.
                            if (maxOccurs.HasValue && maxOccurs > definition.MaxOccurs)
                            {
                                _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0}' maxOccurs: {1}, definition says {2}", itemPrint.Value, item.MaxOccurs ?? 0, definition.MaxOccurs);
                            }
                            AnalyzeValues(item, definition);
                            break;
                        }
                }
            }

            /// <summary>
            /// Checks the value fields of a keyword item against its definition. ID 1 and ID 2 are
            /// the two typed fields, ID 0 is the "other" field, and any ID above 2 must map to an
            /// alternate jurisdiction.
            /// </summary>
            private static void AnalyzeValues(IStructureItem item, Infrastructure.Keywords.IKeywordDefinition definition)
            {
                if (item == null || definition == null)
                {
                    return;
                }
                Lazy<string> itemPrint = ids.GetOrAdd(item.ID, new Lazy<string>(() => IDT.Print(item.ID) + " aka '" + definition.Name + "'"));
                // Must come before ToDictionary below, which would throw on a repeated ID.
                if (item.Values.GroupBy(x => x.ID).Any(x => x.MoreThan(1)))
                {
                    _TRACE.TraceEvent(TraceEventType.Error, 1, "'{0}' has more than one field with the same ID. Cannot continue analysis of '{0}' until this problem gets resolved.", itemPrint.Value);
                    return;
                }
                var values = item.Values.ToDictionary(x => x.ID, x => x);
                IValueItem field1;
                // A missing field 1 is always reported. A missing field 2 is reported only when
                // the definition declares a second type.
                if (!values.TryGetValue(1, out field1))
                {
                    _TRACE.TraceInformation("'{0} Field 1': Undefined, expecting '{1}'.", itemPrint.Value, definition.TypeField1);
                }
                IValueItem field2;
                if (!values.TryGetValue(2, out field2) && definition.TypeField2.HasValue)
                {
                    _TRACE.TraceInformation("'{0} Field 2': Undefined, expecting '{1}'.", itemPrint.Value, definition.TypeField2.Value);
                }
                // Type compatibility is checked only when both fields are present. An item with
                // only field 1 is not type-checked.
                if (field1 != null && field2 != null)
                {
                    string field1Def = GetDefaultValue(field1);
                    string field2Def = GetDefaultValue(field2);
                    if (!DataUtility.IsValueTypeCompatible(field1, definition.TypeField1, field1Def))
                    {
                        _TRACE.TraceInformation("'{0} Field 1': Value type '{1}' does not match keyword data type '{2}', or has an incompatible default value '{3}'.", itemPrint.Value, field1.Type, definition.TypeField1, field1.Default);
                    }
                    if (!DataUtility.IsValueTypeCompatible(field2, definition.TypeField2, field2Def))
                    {
                        _TRACE.TraceInformation("'{0} Field 2': Value type '{1}' does not match keyword data type '{2}', or has an incompatible default value '{3}'.", itemPrint.Value, field2.Type, definition.TypeField2, field2.Default);
                    }
                }
                IValueItem otherField;
                // An "other" field is a warning when the definition has no OtherTextEnum. When it
                // is missing but expected, only a Verbose event is written.
                if (values.TryGetValue(0, out otherField))
                {
                    if (!definition.OtherTextEnum.HasValue)
                    {
                        _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0} Field Other': Unexpected.", itemPrint.Value);
                    }
                }
                else if (definition.OtherTextEnum.HasValue)
                {
                    _TRACE.TraceEvent(TraceEventType.Verbose, 1, "'{0} Field Other': Undefined, expecting enum '{1}'.", itemPrint.Value, definition.OtherTextEnum);
                }
                // For example, a value with ID 5 is reported when TryAltIntToEnum cannot turn 5
                // into a TaxJurisdiction.
                foreach (
                    var altJ in
                        values.Where(x => x.Key > 2)
                            .Where(altJ => !DataUtility.TryAltIntToEnum(altJ.Key, out TaxJurisdiction _)))
                {
                    _TRACE.TraceEvent(TraceEventType.Warning, 1, "'{0} AltJ {1}': Does not translate into valid jurisdiction.", itemPrint.Value, altJ.Key);
                }
            }

            /// <summary>
            /// A type part makes the item a group at the top level ('G') or a subgroup under a
            /// parent ('S'). Otherwise a keyword part gives 'K', and everything else, null
            /// included, is 'X'. The type part is tested first, so an item with both parts counts
            /// as a group.
            /// </summary>
            private static char GetTaxItemType(IStructureItem parentItem, IStructureItem item)
            {
                char taxItemType = 'X';
                if (item != null)
                {
                    if (IDT.HasPart(item.ID, PartKey.Type))
                    {
                        taxItemType = (parentItem != null) ? 'S' : 'G';
                    }
                    else if (IDT.HasPart(item.ID, PartKey.Keyw))
                    {
                        taxItemType = 'K';
                    }
                }
                return taxItemType;
            }

            /// <summary>
            /// The returned group ID is always positive or zero, and zero means none.
            /// </summary>
            private static int GetGroupID(IStructureItem item)
            {
                int groupID = 0;
                if (item != null)
                {
                    groupID = (int)IDT.GetVal(item.ID, PartKey.Type);
                }
                return (groupID > 0) ? groupID : 0;
            }

            /// <summary>
            /// Reads the keyword part of a group identifier, which the group check compares with
            /// the dictionary's header keyword. An item without a type part gives 0.
            /// </summary>
            private static int GetGroupHeaderID(IStructureItem item)
            {
                int keywordID = 0;
                if (item != null && IDT.HasPart(item.ID, PartKey.Type))
                {
                    keywordID = (int)IDT.GetVal(item.ID, PartKey.Keyw);
                }
                return (keywordID > 0) ? keywordID : 0;
            }

            private static int GetKeywordID(IStructureItem item)
            {
                int keywordID = 0;
                if (item != null)
                {
                    keywordID = (int)IDT.GetVal(item.ID, PartKey.Keyw);
                }
                return (keywordID > 0) ? keywordID : 0;
            }

            /// <summary>
            /// An empty default becomes null, as does a missing one, so the compatibility check
            /// sees no default in both cases.
            /// </summary>
            private static string GetDefaultValue(IValueItem valueItem)
            {
                string defaultValue = null;
                if (valueItem != null && valueItem.Default != null)
                {
                    defaultValue = valueItem.Default.ToString();
                    if (string.IsNullOrEmpty(defaultValue))
                    {
                        defaultValue = null;
                    }
                }
                return defaultValue;
            }
        }

        /// <summary>
        /// Provide a summary of the Driline structure, printed as a map, followed by a cross-ref of the IDs.
        /// </summary>
        /// <param name="store"></param>
        /// <returns></returns>
        public static String ReportAnalysis(ILibraryStore store)
        {
            // Maps each printed identifier to the names of the table of contents entries it
            // appears under.
            var build = new StringBuilder();
            var reverse = new Dictionary<String, List<String>>();
            // The first section is the map produced by LoopAnalysis. After the " ----- " line
            // comes the cross-reference of identifiers listed more than once.
            LoopAnalysis(build, store, store.AllToc, reverse);
            build.Append($" ----- {Environment.NewLine}");
            foreach (var entry in reverse)
            {
                // An identifier listed under a single entry is left out. One listed twice under
                // the same name counts twice, and that name is printed twice.
                if (entry.Value.Count > 1)
                {
                    build.Append(entry.Key + Environment.NewLine);
                    build.Append("[" + Environment.NewLine);
                    foreach (var loc in entry.Value)
                    {
                        build.Append(loc + Environment.NewLine);
                    }
                    build.Append("]" + Environment.NewLine);
                }
            }
            return build.ToString();
        }

        /// <summary>
        /// Recursive walk of table of contents items. An item with MaxOccurs of 1 is printed as an
        /// entry, a parent whose children include such an item is printed in parentheses and
        /// walked, and any other item is skipped with its whole subtree.
        /// </summary>
        private static void LoopAnalysis(StringBuilder build, ILibraryStore store, IEnumerable<ITocItem> items, Dictionary<String, List<String>> reverse)
        {
            foreach (var group in items)
            {
                if (group.MaxOccurs == 1)
                {
                    // The name is read from the default identifier part and cast to String. It
                    // must also be a key of TocIndex, because the indexer below throws on a
                    // missing key.
                    String name = (String)IDT.GetVal(group.ID, default(PartKey));
                    build.Append(name);
                    build.Append(" - { ");
                    var toc = store.TocIndex[name];
                    foreach (var page in toc.Pages)
                    {
                        // Page values are appended one after another with no separator between
                        // them.
                        build.Append(page.Page);
                    }
                    build.Append(" }" + Environment.NewLine);
                    build.Append("[" + Environment.NewLine);
                    foreach (var id in toc.Identifiers)
                    {
                        // The same printed text is used as the cross-reference key, so identifiers
                        // that print alike are merged.
                        var key = IDT.Print(id.GetID);
                        build.Append(key);
                        if (reverse.ContainsKey(key))
                        {
                            reverse[key].Add(name);
                        }
                        else
                        {
                            reverse.Add(key, new List<String>() { name });
                        }
                        int ct = 0;
                        foreach (var item in id.GetItems)
                        {
                            // For example, an identifier with items A and B prints as "X => A, B",
                            // and one without items prints as just its key.
                            build.Append((ct++ == 0) ? " => " : ", ");
                            build.Append(IDT.Print(item));
                        }
                        build.Append(Environment.NewLine);
                    }
                    build.Append(" ]" + Environment.NewLine);
                    build.Append(Environment.NewLine);
                }
                else if (group.Children.Any(q => q.MaxOccurs == 1))
                {
                    // A parent with MaxOccurs other than 1 prints its name in parentheses, and its
                    // qualifying children follow.
                    build.Append("(" + (String)IDT.GetVal(group.ID, default(PartKey)) + ")" + Environment.NewLine);
                    LoopAnalysis(build, store, group.Children, reverse);
                    build.Append(Environment.NewLine);
                }
            }
        }
    }
}
