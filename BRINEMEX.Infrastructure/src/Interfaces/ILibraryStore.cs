using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Library store.
    /// </summary>
    public interface ILibraryStore {
        /// <summary>
        /// Gets the year.
        /// </summary>
        /// <value>The get year.</value>
        short TaxYear { get; }

        /// <summary>
        /// Gets the type of the tax.
        /// </summary>
        /// <value>The type of the tax.</value>
        TaxTypeEnum TaxType { get; }

        /// <summary>
        /// Gets all globals.
        /// </summary>
        /// <value>All globals.</value>
        IEnumerable<IGlobalItem> AllGlobals { get; }

        /// <summary>
        /// Gets all toc.
        /// </summary>
        /// <value>All toc.</value>
        IEnumerable<ITocItem> AllToc { get; }

        /// <summary>
        /// Gets all structures.
        /// </summary>
        /// <value>All structure.</value>
        IEnumerable<IStructureItem> AllStructure { get; }

        /// <summary>
        /// Gets the variables.
        /// </summary>
        /// <value>The variables.</value>
        IDictionary<string, IResourceVariable> VarsIndex { get; }

        /// <summary>
        /// Gets the page index.
        /// </summary>
        /// <value>The page index.</value>
        IDictionary<string, IPageIndex> PageIndex { get; }

        /// <summary>
        /// Gets the toc index.
        /// </summary>
        /// <value>The toc index.</value>
        IDictionary<string, ITocIndex> TocIndex { get; }

        /// <summary>
        /// Gets the reverse page lookup dictionary
        /// </summary>
        /// <value>The toc index.</value>
        IDictionary<string, ITocIndex> ReversePageLookup { get; }

        /// <summary>
        /// Gets the help objects.
        /// </summary>
        /// <value>The help objects.</value>
        IEnumerable<IHelpStored> HelpObjects { get; }

        /// <summary>
        /// Gets the service objects
        /// </summary>
        /// <value>The service objects.</value>
        IEnumerable<ITaxService> ServiceObjects { get; }

        /// <summary>
        /// Gets the keyword dictionary.
        /// </summary>
        /// <value>The keyword dictionary.</value>
        IGlobalKeywordDictionary KeywordDictionary { get; }

        /// <summary>
        /// Gets the DDM descriptors
        /// </summary>
        /// <value>The DDM descriptors</value>
        IDictionary<string, IDiagnosticDescriptor> DiagnosticDescriptors { get; }

        /// <summary>
        /// Gets the rule sets.
        /// </summary>
        /// <value>The rule sets.</value>
        IDictionary<string, IExpressionRuleSet> RuleSets { get; }


        /// <summary>
        /// Gets the DDM data rules.
        /// </summary>
        /// <value>The data rules.</value>
        IDataRules DataRules { get; }

        /// <summary>
        /// Gets the diagnostic analyzer.
        /// </summary>
        /// <value>The diagnostic analyzer.</value>
        IDiagnosticAnalyzer DiagnosticAnalyzer { get; }


        /// <summary>
        /// Gets the sensitive keywords - SINs and name fields
        /// </summary>
        /// <value>The SIN keywords.</value>
        IEnumerable<Identifier> SensitiveKeywords { get; }
    }
}
