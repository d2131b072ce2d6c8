using System;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Dictionary;
using System.Linq;
using System.Collections.Generic;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Factory
{
    class LibraryStoreNull : ILibraryStore
    {
        readonly IGlobalItem[] _AllGlobals;

        /// <summary>
        /// A null library is empty .. but exists
        /// </summary>
        LibraryStoreNull()
        {
            // The only global entry this library carries; the internal constructor chains here so
            // every instance gets it.
            _AllGlobals = new IGlobalItem[] { new GlobalItem("cc", "1", true, ValType.String, null) };
        }

        /// <summary>
        /// A null library is empty .. but exists
        /// </summary>
        internal LibraryStoreNull(TaxTypeEnum type, short year) 
            : this()
        { 
            TaxType = type;
            TaxYear = year;

            // Distinct drops duplicate values that Enum.GetValues returns for aliased enum
            // members, and Unknown is skipped. Each remaining language gets its own TaxContext and
            // a null keyword dictionary for that context.
            var map = Enumerable.Select
            (
                Enumerable.Select
                (
                    Enumerable.Where
                    (
                        Enumerable.Distinct(Enumerable.OfType<LanguageEnum>(Enum.GetValues(typeof(LanguageEnum)))), 
                        language => language != LanguageEnum.Unknown
                    ),
                    
                    language => new { language, context = TaxContext.Create(type, year, language) }
                ),
                
                a => new { a, dictionary = KeywordDictionaryNull.GetNullInstance(a.context) }
            );

            // Only the dictionaries are passed on; the language and context pairs served to build
            // them.
            var dicts = Enumerable.Select(map, a => a.dictionary);

            // The English context is handed to the global dictionary along with the per-language
            // dictionaries.
            KeywordDictionary = new GlobalKeywordDictionary(dicts, TaxContext.Create(type, year, LanguageEnum.English));
        }

        public IEnumerable<IGlobalItem> AllGlobals => _AllGlobals;
        public IEnumerable<IStructureItem> AllStructure { get; } = Enumerable.Empty<IStructureItem>();
        public IEnumerable<ITocItem> AllToc { get; } = Enumerable.Empty<ITocItem>();
        /// <summary>
        /// No initializer, so DataRules and DiagnosticAnalyzer stay null for this library.
        /// </summary>
        public IDataRules DataRules { get; }
        public IDiagnosticAnalyzer DiagnosticAnalyzer { get; }
        public IDictionary<string, IDiagnosticDescriptor> DiagnosticDescriptors { get; } = new Dictionary<string, IDiagnosticDescriptor>();
        public IGlobalKeywordDictionary KeywordDictionary { get; private set; }
        public IEnumerable<IHelpStored> HelpObjects { get; } = Enumerable.Empty<IHelpStored>();
        public IDictionary<string, IPageIndex> PageIndex { get; } = new Dictionary<string, IPageIndex>();
        /// <summary>
        /// Because these maps are empty, indexer lookups such as TocIndex[key] throw
        /// KeyNotFoundException instead of returning a value.
        /// </summary>
        public IDictionary<string, ITocIndex> ReversePageLookup { get; } = new Dictionary<string, ITocIndex>();
        public IDictionary<string, IExpressionRuleSet> RuleSets { get; } = new Dictionary<string, IExpressionRuleSet>();
        public IEnumerable<Identifier> SensitiveKeywords { get; } = Enumerable.Empty<Identifier>();
        public IEnumerable<ITaxService> ServiceObjects { get; } = Enumerable.Empty<ITaxService>();
        public TaxTypeEnum TaxType { get; private set; }
        public short TaxYear { get; private set; }
        public IDictionary<string, ITocIndex> TocIndex { get; } = new Dictionary<string, ITocIndex>();
        public IDictionary<string, IResourceVariable> VarsIndex { get; } = new Dictionary<string, IResourceVariable>();
    }
}
