namespace BRINEMEX.DDM.Language
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;
	using BRINEMEX.Infrastructure;
	using BRINEMEX.Infrastructure.DDM;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Interfaces.Misc;

	/// <summary>
	/// Represents the root data rules element.
	/// </summary>
	/// <seealso cref="IDataRules" />
	/// <seealso cref="ITaxContext" />
	internal class DataRules : IDataRules, IDataRulesBuilder, IDDMElementBuilder<DataRules>
	{
		/// <summary>
		/// The is compiled flag
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool? _IsCompiled;

		/// <summary>
		/// The elements
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IList<IDDMElement> _Elements = new List<IDDMElement>();

		/// <summary>
		/// The external variables
		/// </summary>
		private readonly IList<IDDMVariable> _ExternalVariables = new List<IDDMVariable>();

		/// <summary>
		/// Prevents a default instance of the <see cref="DataRules"/> class from being created.
		/// </summary>
		private DataRules()
		{
		}

		/// <summary>
		/// Gets the element's type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public string Type => DDMName.dataRules;

		/// <summary>
		/// Gets a value indicating whether this instance is compiled. Rules without elements (the
		/// default rules) have nothing to compile.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is compiled; otherwise, <c>false</c>.
		/// </value>
		public bool IsCompiled => this._IsCompiled ?? this._Elements.Count == 0;

		/// <summary>
		/// Compiles the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		public void Compile(IDDMCompilationContext context)
		{
			// Compilation runs only once, as in Choose. TaxMode and Year are taken from the first
			// non-null context and are used by Append to decide whether rule sets can be merged.
			if (context != null && !this._IsCompiled.HasValue)
			{
				this.TaxMode = context.TaxMode;
				this.Year = context.Year;

				DataDiagnosticsManager.Trace.Compiling(this);

				var compiled = true;
				foreach (var element in this.Elements)
				{
					// Root elements share the caller's context rather than a clone, so variables
					// declared by leading var elements are visible to the elements after them.
					element.Compile(context);
					compiled &= element.IsCompiled;
				}

				foreach (var variable in context.ResolvedVariables)
					this._ExternalVariables.Add(variable);

				this._IsCompiled = compiled;
			}
		}

		/// <summary>
		/// Evaluates the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="addDiagnostic">The add diagnostic.</param>
		/// <param name="cancellationToken"></param>
		/// <exception cref="RuleCompilationException">Thrown when one or more elements are not compiled.</exception>
		public void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			DataDiagnosticsManager.Trace.Evaluating(this);

			if (!this.IsCompiled)
			{
				// The count covers only the root elements that did not compile.
				var count = this.Elements.Count(x => !x.IsCompiled);
				throw new RuleCompilationException(count);
			}

			if (context != null)
			{
				// All the root level expressions use this context
				var innerContext = context.Clone();
				// The variables resolved at compile time are reapplied on a clone, so evaluation
				// does not change the caller's context.
				innerContext.AddVariableCollection(this._ExternalVariables);

				// Evaluate each element
				foreach (var element in this.Elements)
					element.Evaluate(innerContext, addDiagnostic, cancellationToken);

				// Log the complete Context at the end of the execution
				DataDiagnosticsManager.Trace.DumpContext(innerContext);
			}
		}

		/// <summary>
		/// Gets the elements.
		/// </summary>
		/// <value>
		/// The elements.
		/// </value>
		public IEnumerable<IDDMElement> Elements => this._Elements;

		/// <summary>
		/// Gets the filter type.
		/// </summary>
		/// <value>
		/// The type of the filter.
		/// </value>
		public TaxTypeEnum TaxMode { get; private set; }

		/// <summary>
		/// Gets the year.
		/// </summary>
		/// <value>
		/// The year.
		/// </value>
		public TaxYear Year { get; private set; }

		/// <summary>
		/// Gets the language.
		/// </summary>
		/// <value>
		/// The language.
		/// </value>
		public LanguageEnum Language => LanguageEnum.United_States;

		/// <summary>
		/// Gets the DDM element builder.
		/// </summary>
		/// <value>
		/// The builder.
		/// </value>
		public static IDDMElementBuilder<DataRules> Builder => new DataRules();

		/// <summary>
		/// Sets the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		protected void SetProperty(string name, string value)
		{
			// Blank or unparsable values are ignored; Compile later takes TaxMode and Year from
			// its context.
			if (string.IsNullOrWhiteSpace(value))
				return;

			switch (name)
			{
				case DDMName.taxMode:
					if (Enum.TryParse(value, true, out TaxTypeEnum taxMode))
						this.TaxMode = taxMode;
					break;
				case DDMName.taxYear:
					if (TaxYear.TryParse(value, out TaxYear year))
						this.Year = year;
					break;
			}
		}

		/// <summary>
		/// Sets the properties.
		/// </summary>
		/// <param name="properties">The properties.</param>
		public IDDMElementBuilder<DataRules> SetProperties(IEnumerable<KeyValuePair<string, string>> properties)
		{
			if (properties != null)
				foreach (var property in properties)
					this.SetProperty(property.Key, property.Value);
			return this;
		}

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(IDDMElement item)
		{
			// Null items and element types not listed below are dropped silently.
			if (item != null)
				switch (item.Type)
				{
					case DDMName.var:
						// Variables are allowed only in the leading run of elements; once a diag
						// or ruleset has been added, any further var is refused and traced.
						var last = this._Elements.LastOrDefault();
						// Only add var if it's the first element or the last element is still a var
						if (last == null || last.Type == DDMName.var)
							this._Elements.Add(item);
						else
							DataDiagnosticsManager.Trace.FailedToIncludeVariable(item);
						break;

					// Allowed sub-elements
					case DDMName.diag:
					// Diags and rulesets are kept in the order they are added, which is the order
					// Evaluate runs them.
					case DDMName.ruleset:
						this._Elements.Add(item);
						break;
				}
		}

		/// <summary>
		/// Adds the range.
		/// </summary>
		/// <param name="collection">The collection.</param>
		/// <returns>IDDMElementBuilder&lt;DataRules&gt;.</returns>
		public IDDMElementBuilder<DataRules> AddRange(IEnumerable<IDDMElement> collection)
		{
			if (collection != null)
				foreach (var item in collection)
					this.Add(item);
			return this;
		}

		/// <summary>
		/// Builds this instance.
		/// </summary>
		/// <returns>DataRules.</returns>
		public DataRules Build() => this;

		/// <summary>
		/// Appends the specified other.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns>IDataRulesBuilder.</returns>
		public IDataRulesBuilder Append(IDataRulesBuilder other)
		{
			// Merges only when the other builder is also DataRules with an equal tax context;
			// otherwise this is returned unchanged. Merged var elements are refused if this
			// instance already ends with a non-var element.
			if (other is DataRules datarules && TaxContext.Equals(this, other as ITaxContext))
				this.AddRange(datarules.Elements);

			return this;
		}

		/// <summary>
		/// Compiles the rules.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>IDataRules.</returns>
		public IDataRules CompileRules(IDDMCompilationContext context)
		{
			// Compiling twice does nothing, so elements appended after the first compile are never
			// compiled.
			this.Compile(context);
			return this.Build();
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		internal void Clear() => this._Elements.Clear();

		/// <summary>
		/// To the string.
		/// </summary>
		/// <returns>System.String.</returns>
		public override string ToString() => this.Type;
	}

	/// <summary>
	/// Class DDMName.
	/// </summary>
	internal static class DDMName
	{
		/// <summary>
		/// The name
		/// </summary>
		public const string name = "name";

		/// <summary>
		/// The related DDM document
		/// </summary>
		public const string rel = "rel";

		/// <summary>
		/// The select
		/// </summary>
		public const string select = "select";

		/// <summary>
		/// The value
		/// </summary>
		public const string value = "value";

		/// <summary>
		/// The filter type
		/// </summary>
		public const string taxMode = "taxMode";

		/// <summary>
		/// The filter year
		/// </summary>
		public const string taxYear = "taxYear";

		/// <summary>
		/// The language
		/// </summary>
		public const string lang = "lang";

		/// <summary>
		/// The choose element
		/// </summary>
		public const string choose = "choose";

		/// <summary>
		/// The data diagnostics element name
		/// DEPRECATED.
		/// </summary>
		[Obsolete]
		public const string dataDiagnostics = "dataDiagnostics";

		/// <summary>
		/// The data rules element name
		/// </summary>
		public const string dataRules = "DataRules";

		/// <summary>
		/// The diag element name
		/// DEPRECATED.
		/// </summary>
		[Obsolete]
		public const string diag = "diag";

		/// <summary>
		/// The else element name
		/// </summary>
		public const string @else = "else";

		/// <summary>
		/// The else action element name
		/// </summary>
		public const string elseAction = "elseAction";

		/// <summary>
		/// The for each element name
		/// </summary>
		public const string @foreach = "foreach";

		/// <summary>
		/// The if condition element name
		/// </summary>
		public const string ifCondition = "ifCondition";

		/// <summary>
		/// The otherwise
		/// </summary>
		public const string otherwise = "otherwise";

		/// <summary>
		/// The rule element name
		/// </summary>
		public const string rule = "rule";

		/// <summary>
		/// The ruleset element name
		/// </summary>
		public const string ruleset = "ruleset";

		/// <summary>
		/// The then element name
		/// </summary>
		public const string then = "then";

		/// <summary>
		/// The then action element name
		/// </summary>
		public const string thenAction = "thenAction";

		/// <summary>
		/// The var element name
		/// </summary>
		public const string var = "var";

		/// <summary>
		/// The when
		/// </summary>
		public const string when = "when";

		/// <summary>
		/// Determines whether [is element name] [the specified element name].
		/// </summary>
		/// <param name="elementName">Name of the element.</param>
		/// <returns><c>true</c> if [is element name] [the specified element name]; otherwise, <c>false</c>.</returns>
		public static bool IsElementName(string elementName)
		{
			// Element names only; diag, else, then, dataDiagnostics and the attribute names return
			// false here.
			switch (elementName)
			{
				case choose:
				case dataRules:
				case otherwise:
				case elseAction:
				case thenAction:
				case @foreach:
				case ruleset:
				case ifCondition:
				case rule:
				case @when:
				case @var:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether [is attribute name] [the specified attribute name].
		/// </summary>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <returns><c>true</c> if [is attribute name] [the specified attribute name]; otherwise, <c>false</c>.</returns>
		public static bool IsAttributeName(string attributeName) => attributeName == name || attributeName == rel || attributeName == select || attributeName == value;
	}
}
