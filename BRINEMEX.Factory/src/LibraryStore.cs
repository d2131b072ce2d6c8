/*
 * Holds the fully loaded library for one tax type and tax year: the global items, TOC and
 * structure trees, the page, TOC and variable indexes, and a fixed list of sensitive keywords
 * picked by tax type. The constructor stores the collections it is given and derives a page-to-TOC
 * reverse lookup from the TOC index. Help, services, keyword dictionary, diagnostics, rule sets
 * and data rules come in afterwards through internal setters. Equality and hashing use only tax
 * type and year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Dictionary;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Factory
{
    /// <summary>
    /// Two stores are equal when tax type and tax year match, whatever collections they hold, so
    /// any ILibraryStore with the same pair compares equal here.
    /// </summary>
    class LibraryStore : ILibraryStore, IEquatable<ILibraryStore>
    {
        readonly short taxYear;
        readonly TaxTypeEnum taxType;
        readonly IEnumerable<IGlobalItem> allGlobals;
        readonly IEnumerable<ITocItem> allToc;
        readonly IEnumerable<IStructureItem> allStructure;
        readonly IEnumerable<Identifier> sensitiveKeywords;
        readonly IDictionary<string, ITocIndex> tocIndex;
        readonly IDictionary<string, IPageIndex> pageIndex;
        readonly IDictionary<string, IResourceVariable> varsIndex;
        /// <summary>
        /// Maps a page key to one TOC index entry; built once in the constructor and never rebuilt.
        /// </summary>
        readonly IDictionary<string, ITocIndex> reversePageLookup;

        public LibraryStore(
            TaxTypeEnum type, 
            short year, 
            IEnumerable<IGlobalItem> globals,
            IEnumerable<ITocItem> toc,
            IEnumerable<IStructureItem> structure,
            IDictionary<string, IPageIndex> pageIndex,
            IDictionary<string, ITocIndex> tocIndex,
            IDictionary<string, IResourceVariable> varsIndex,
            IEnumerable<Identifier> sensitive)
        {
            taxType = type;
            taxYear = year;
            allGlobals = globals;
            allToc = toc;
            allStructure = structure;
            this.pageIndex = pageIndex;
            this.tocIndex = tocIndex;
            this.varsIndex = varsIndex;
            // Must run after tocIndex is assigned on the line above, since CreateReverseLookup
            // reads that field.
            this.reversePageLookup = this.CreateReverseLookup();
            sensitiveKeywords = sensitive;
            // The fixed keyword numbers below become single-part Keyword identifiers; any tax type
            // other than Individual or Corporation leaves this list empty.
            var tmpSensitive = new List<Identifier>();
            if (type == TaxTypeEnum.Individual)
            {
                foreach (int i in new int[] { 102, 107, 1015, 1016, 1019, 1020, 1026, 1028, 1029, 1055, 11007, 11017, 11018, 11019, 11024, 11025, 11029, 11030, 11031, 11037, 11038, 12302, 12343, 12478, 12557, 12571, 12572, 12573, 12833, 12893, 13270, 13293, 13421, 13422, 13553, 13602, 13603, 13605, 13606, 13611, 13616, 13617, 13618, 13620, 13628, 13635, 13664, 13667, 13701, 13705, 13740, 13775, 13809, 13835, 13954, 13959, 14022, 14023, 14025, 14051, 14053, 14066, 14067, 14068, 14080, 14103, 14104, 14107, 14115 })
                {
                    tmpSensitive.Add(IDT.FromSingle(IdentifierType.Keyword, PartType.Integer, PartKey.Keyword, i));
                }
            }
            else if (type == TaxTypeEnum.Corporation)
            {
                foreach (int i in new int[] { 102, 103, 20020, 20030, 20040, 20050, 20060, 20070, 20175, 20180, 20185, 20186, 20240, 20250, 20390, 20400, 20401, 20410, 20540, 20541, 20590, 20600, 20601, 20602, 20620, 20625, 20627, 21465, 21700, 21701, 21702, 21703, 21704, 22170, 22310, 22311, 22695, 22880, 22890, 22893, 22895, 22902, 22905, 24020, 25300, 26098, 26790, 27016, 27030, 27661, 27996, 28180, 28216, 28320, 28321, 28333, 28338 })
                {
                    tmpSensitive.Add(IDT.FromSingle(IdentifierType.Keyword, PartType.Integer, PartKey.Keyword, i));
                }
            }
            // The stored value is the array built here, which replaces the earlier assignment from
            // the constructor argument.
            sensitiveKeywords = tmpSensitive.ToArray();
        }

        public short TaxYear => taxYear;
        public TaxTypeEnum TaxType => taxType;
        public IEnumerable<IGlobalItem> AllGlobals => allGlobals;
        public IEnumerable<ITocItem> AllToc => allToc;
        public IEnumerable<IStructureItem> AllStructure => allStructure;
        public IEnumerable<Identifier> SensitiveKeywords => sensitiveKeywords;
        public IDictionary<string, ITocIndex> TocIndex => tocIndex;
        public IDictionary<string, IPageIndex> PageIndex => pageIndex;
        public IDictionary<string, IResourceVariable> VarsIndex => varsIndex;

        /// <summary>
        /// A page can occur in different toc nodes.  We have a need to look up the ITocIndex using
        /// a page number.  In this case, we need to create a reverse index.
        /// 
        /// This picks the first submission which has a page.  Lists are ordered by ID, so
        /// we'd get a submission node first.  In that case, we need SOMETHING to avoid failures,
        /// but it likely won't be helpful for the Client.
        /// </summary>
        IDictionary<string, ITocIndex> CreateReverseLookup()
        {
            // For each TOC entry, each page it links to is added only if no earlier entry claimed
            // it, so the first entry met in tocIndex.Values order wins. If entries A then B both
            // list page P, P maps to A. An entry with no pages adds nothing.
            var result = new Dictionary<string, ITocIndex>(); 
            foreach (var idx in tocIndex.Values)
            {
                foreach (var pageLink in idx.Pages)
                {
                    if (!result.ContainsKey(pageLink.Page))
                    {
                        result.Add(pageLink.Page, idx);
                    }
                }
            }
            return result;
        }

        public IDictionary<string, ITocIndex> ReversePageLookup => reversePageLookup;

        /// <summary>
        /// These members stay null until the factory assigns them after construction; equality and
        /// hashing ignore them.
        /// </summary>
        public IEnumerable<IHelpStored> HelpObjects { get; internal set; }
        public IEnumerable<ITaxService> ServiceObjects { get; internal set; }
        public IGlobalKeywordDictionary KeywordDictionary { get; internal set; }
        public IDictionary<string, IDiagnosticDescriptor> DiagnosticDescriptors { get; internal set; }
        public IDictionary<string, IExpressionRuleSet> RuleSets { get; internal set; }
        public IDataRules DataRules { get; internal set; }

        public IDiagnosticAnalyzer DiagnosticAnalyzer { get; internal set; }

        /// <summary>
        /// A null other gives false rather than throwing.
        /// </summary>
        public bool Equals(ILibraryStore other)
        {
            return 
                other != null &&
                this.taxType == other.TaxType &&
                this.taxYear == other.TaxYear;
        }

        public override bool Equals(Object obj) => Equals(obj as ILibraryStore);
        public override int GetHashCode() => GetHashCode(taxType, taxYear);

        /// <summary>
        /// Multiplying the type by 10000 keeps type and year apart while the year lies from 0 to
        /// 9999, e.g. type value 1 and year 500 give 10500.
        /// </summary>
        public static int GetHashCode(TaxTypeEnum taxType, short taxYear)
        {
            // max number of tax years is 10000 (could be before JC or far future), and 3 tax types
            return (int)taxType * 10000 + taxYear;
        }
    }
}
