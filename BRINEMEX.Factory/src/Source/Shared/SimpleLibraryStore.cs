/*
 * Holds library data for one tax type and year. Those two values are fixed at construction, and
 * every other collection, index and service starts as null and is left for callers to assign
 * through the public setters.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Factory.Source.Shared
{
	public class SimpleLibraryStore : ILibraryStore
	{
		private readonly TaxTypeEnum type;
		private readonly short year;

		/// <summary>
		/// Every settable property is explicitly set to null, so code reading this store must
		/// handle null until a caller assigns each one.
		/// </summary>
		public SimpleLibraryStore(TaxTypeEnum type, short year)
		{
			this.type = type;
			this.year = year;
			this.AllGlobals = null;
			this.AllToc = null;
			this.AllStructure = null;
			this.VarsIndex = null;
			this.PageIndex = null;
			this.TocIndex = null;
			this.ReversePageLookup = null;
			this.HelpObjects = null;
			this.ServiceObjects = null;
			this.KeywordDictionary = null;
			this.DiagnosticDescriptors = null;
			this.RuleSets = null;
			this.DataRules = null;
			this.DiagnosticAnalyzer = null;
			this.SensitiveKeywords = null;
		}

		/// <summary>
		/// TaxType and TaxYear have no setters, so they keep the values passed to the constructor.
		/// </summary>
		public TaxTypeEnum TaxType { get { return type; } }
		public short TaxYear { get { return year; } }

		public IEnumerable<IGlobalItem> AllGlobals { get; set; }
		public IEnumerable<ITocItem> AllToc { get; set; }
		public IEnumerable<IStructureItem> AllStructure { get; set; }
		/// <summary>
		/// These indexes are keyed by string; the lookup rules are whatever the assigned dictionary
		/// uses.
		/// </summary>
		public IDictionary<string, IResourceVariable> VarsIndex { get; set; }
		public IDictionary<string, IPageIndex> PageIndex { get; set; }
		public IDictionary<string, ITocIndex> TocIndex { get; set; }
		public IDictionary<string, ITocIndex> ReversePageLookup { get; set; }
		public IEnumerable<IHelpStored> HelpObjects { get; set; }
		public IEnumerable<ITaxService> ServiceObjects { get; set; }
		public IGlobalKeywordDictionary KeywordDictionary { get; set; }
		public IDictionary<string, IDiagnosticDescriptor> DiagnosticDescriptors { get; set; }
		public IDictionary<string, IExpressionRuleSet> RuleSets { get; set; }
		public IDataRules DataRules { get; set; }
		public IDiagnosticAnalyzer DiagnosticAnalyzer { get; set; }
		public IEnumerable<Identifier> SensitiveKeywords { get; set; }
	}
}
