namespace BRINEMEX.DDM.Report
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using BRINEMEX.Infrastructure;
	using BRINEMEX.Infrastructure.DDM;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Interfaces;
	using BRINEMEX.Infrastructure.Interfaces.Calc;

	/// <summary>
	/// Represents the definition for the section.
	/// </summary>
	[DebuggerDisplay("{" + nameof(_DebuggerDisplay) + ",nq}")]
	internal class ReportSection : BaseReport
	{
		/// <summary>
		/// The children.
		/// </summary>
		protected readonly List<IStructureLive> _Children = new List<IStructureLive>();

		/// <summary>
		/// The report items
		/// </summary>
		protected readonly List<IReportItem> _ReportItems = new List<IReportItem>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportSection"/> class.
		/// </summary>
		/// <param name="sectionId">The section identifier.</param>
		/// <param name="itemId">The item identifier.</param>
		/// <param name="ddmContext">The DDM context.</param>
		internal ReportSection(string sectionId, string itemId = null, IDDMReportContext ddmContext = null)
			: base(IDT.FromSingle(IdentifierType.Report, PartType.Section, PartKey.Title, sectionId))
		{
			// An empty section id is rejected here as well as a null one, because the id becomes
			// the section's title part and is printed in the debugger display.
			if (string.IsNullOrEmpty(sectionId))
				throw new System.ArgumentNullException();

			// Without an item id the section has no template item, so TemplateItem stays null and
			// every later Clone call on it would throw; only sections built with an item id can
			// accept diagnostics or structure items.
			if (itemId != null)
			{
				// The template is stored before it is added so that AddDiagnostic and
				// AddDiagnostics can clone from it; it stays in _ReportItems with Template set,
				// which is how later steps tell it apart from instances.
				this.TemplateItem = TemplateReportItem.Create(itemId) as TemplateReportItem;
				this.AddReportItem(this.TemplateItem);
			}
		}

		/// <summary>
		/// Gets the template item.
		/// </summary>
		/// <value>
		/// The template item.
		/// </value>
		protected TemplateReportItem TemplateItem { get; private set; }

		/// <summary>
		/// Gets the children.
		/// </summary>
		/// <value>
		/// The children.
		/// </value>
		public override IEnumerable<IStructureItem> Children => this._Children;

		/// <summary>
		/// Gets the diagnostics of the non-template report items.
		/// </summary>
		/// <returns>The diagnostics.</returns>
		/// <value>
		/// The diagnostics.
		/// </value>
		public override IEnumerable<IDisplayableDiagnostic> Diagnostics => this._ReportItems.Where(x => !x.Template).OfType<IDisplayableDiagnostic>();

		/// <summary>
		/// Adds the diagnostics.
		/// </summary>
		/// <param name="diagnostics">The diagnostics.</param>
		/// <returns>IDDMReportBuilder.</returns>
		public override IDDMReportBuilder AddDiagnostics(IEnumerable<IDiagnostic> diagnostics)
		{
			// A null sequence is ignored rather than rejected, so callers can chain this builder
			// call unconditionally.
			if (diagnostics != null)
				foreach (var diagnostic in diagnostics)
					this.AddDiagnostic(DisplayableDiagnostic.Create(diagnostic, this.DescriptorSelector(diagnostic), this.Language, this.MustIncludeMessageIdentifier, this.MustIncludeDefaultSummary, this.MustExpandFixLink));
			return this;
		}

		/// <summary>
		/// Adds the diagnostics.
		/// </summary>
		/// <param name="calcData">The calculation data.</param>
		/// <returns>IDDMReportBuilder.</returns>
		/// <exception cref="System.NotSupportedException"></exception>
		public override IDDMReportBuilder AddDiagnostics(ICalcData calcData) => throw new System.NotSupportedException();

		/// <summary>
		/// Adds the diagnostic.
		/// </summary>
		/// <param name="diagnostic">The diagnostic.</param>
		internal virtual void AddDiagnostic(IDisplayableDiagnostic diagnostic)
		{
			// Each diagnostic becomes a numbered instance cloned from the template, so the
			// instance counter advances only for non-null diagnostics.
			if (diagnostic != null)
				this.AddReportItem(this.TemplateItem.Clone(diagnostic));
		}

		/// <summary>
		/// Adds the report item.
		/// </summary>
		/// <param name="item">The item.</param>
		protected void AddReportItem(IReportItem item)
		{
			// Null items are skipped, so _ReportItems never holds null and the Template and Type
			// reads in later steps need no null checks.
			if (item != null)
				this._ReportItems.Add(item);
		}

		/// <summary>
		/// Adds the diagnostics.
		/// </summary>
		/// <param name="diagnostics">The diagnostics.</param>
		/// <returns>IDDMReportBuilder.</returns>
		/// <exception cref="System.NotSupportedException"></exception>
		public override IDDMReportBuilder AddDiagnostics(IEnumerable<IDisplayableDiagnostic> diagnostics) => throw new System.NotSupportedException();

		/// <summary>
		/// Adds the diagnostics.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <returns>IDDMReportBuilder.</returns>
		public override IDDMReportBuilder AddDiagnostics(IDDMReport report)
		{
			// A null report adds nothing; the report's diagnostics are already displayable, so
			// they go through AddDiagnostic without being wrapped again.
			if (report != null)
				foreach (var diagnostic in report.Diagnostics)
					this.AddDiagnostic(diagnostic);
			return this;
		}

		/// <summary>
		/// Adds the diagnostics.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>IDDMReportBuilder.</returns>
		public override IDDMReportBuilder AddDiagnostics(IStructureItem item)
		{
			// A structure item with values becomes a single report item and its children are not
			// visited; only an item without values is descended into, recursively, so a tree
			// yields one report item per topmost node that has values.
			if (item != null)
			{
				if (item.Values.Any())
				{
					this.AddReportItem(this.TemplateItem.Clone(item));
				}
				else if (item.Children.Any())
				{
					foreach (var child in item.Children)
						this.AddDiagnostics(child);
				}
			}
			// Returns this so further AddDiagnostics calls can be chained.
			return this;
		}

		/// <summary>
		/// Triggers the build step of organizing parts.
		/// </summary>
		protected override void BuildStepOrganizeParts()
		{
			// Both queries are deferred and re-run over _ReportItems at each use; the list must
			// not change while this step runs.
			var templates = this._ReportItems.Where(x => x.Template);
			var instances = this._ReportItems.Where(x => !x.Template);
			// With no instances the section gets no children at all, not even the applicant
			// template element.
			if (instances.Any())
			{
				// Add Applicant template element
				this._Children.Add(new ReportSectionElement("Applicant", 0));

				// Instances are grouped per ApplicantID in ascending order, so each applicant gets
				// exactly one element in _Children. For example, items for applicants 2, 1, 2
				// produce element 1 then element 2, the latter holding both items.
				foreach (var applicant in instances.OrderBy(x => x.ApplicantID).ToLookup(x => x.ApplicantID))
				{
					// Add Applicant Element
					var applicantElement = new ReportSectionElement("Applicant", (short)applicant.Key, new ReportSectionElement("Name", null, new ReportSectionValue(1, this.ApplicantSelector((short)applicant.Key))));

					// Insert reportitems based on templates
					foreach (var template in templates)
					{
						// Within one applicant the templates keep their insertion order, and the
						// items matching each template are sorted by
						// BadNewsFirstReportItemComparer so their order follows that comparer.
						var matchingItems = applicant.Where(x => IDT.CompareParts(template.ID, x.ID)).OrderBy(x => x, new BadNewsFirstReportItemComparer());
						// A template is written only when the applicant has at least one matching
						// item, and then directly before those items, so no heading is left empty.
						if (matchingItems.Any())
						{
							// AddChild keeps only IStructureLive values; a template or item that
							// does not implement it is dropped silently.
							applicantElement.AddChild(template);
							foreach (var item in matchingItems)
								applicantElement.AddChild(item);
						}
					}

					// Add Applicant
					this._Children.Add(applicantElement);
				}
			}
		}

		/// <summary>
		/// Triggers the build step of calculating statuses.
		/// </summary>
		protected override void BuildStepCalculateStatuses()
		{
			// Every report item is checked, including the template item; with no items at all, All
			// returns true, so an empty section allows both calculation and filing.
			this.CanCalc = this._ReportItems.All(x => !BRINEMEX.Utilities.Tools.DataDiagnosticsManagerHelpers.IsDiagnosticBlockingCalc(x.Type));
			this.CanFile = this._ReportItems.All(x => !BRINEMEX.Utilities.Tools.DataDiagnosticsManagerHelpers.IsDiagnosticBlockingFiling(x.Type));
		}

		/// <summary>
		/// Gets the debugger display.
		/// </summary>
		/// <value>
		/// The debugger display.
		/// </value>
		private string _DebuggerDisplay
		{
			// Counts only non-template items, because it goes through Diagnostics.
			get
			{
				return $"{IDT.GetVal(this.ID, PartKey.Title).ToString()} Count: {this.Diagnostics.Count()}";
			}
		}

		/// <summary>
		/// Class: ReportSectionValue
		/// Represents a value of an element inside a template section.
		/// </summary>
		/// <seealso cref="BRINEMEX.Infrastructure.Interfaces.IValueString" />
		protected class ReportSectionValue : IValueString
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ReportSectionValue"/> class.
			/// </summary>
			public ReportSectionValue(byte id, string value)
			{
				// The value is kept as a plain string with no validation; Regex, Mask and the
				// length limits are never set here and stay null.
				this.ID = id;
				this.Value = value;
			}

			/// <summary>
			/// Gets the identifier.
			/// </summary>
			/// <value>
			/// The identifier.
			/// </value>
			public byte ID { get; private set; }

			/// <summary>
			/// Gets the type.
			/// </summary>
			/// <value>
			/// The type.
			/// </value>
			public ValType Type { get => ValType.STRING; }

			/// <summary>
			/// Gets the input.
			/// </summary>
			/// <value>
			/// The input.
			/// </value>
			public InputType Input { get => InputType.NONE; }

			/// <summary>
			/// Gets the validation.
			/// </summary>
			/// <value>
			/// The validation.
			/// </value>
			public IEnumerable<IValidationProperty> Validation { get => Enumerable.Empty<IValidationProperty>(); }

			/// <summary>
			/// Gets a value indicating whether this instance is enabled.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
			/// </value>
			public bool IsEnabled { get => true; }

			/// <summary>
			/// Gets a value indicating whether this instance is visible.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
			/// </value>
			public bool IsVisible { get => true; }

			/// <summary>
			/// Gets the object.
			/// </summary>
			/// <value>
			/// The object.
			/// </value>
			public object Object => this.Value;

			/// <summary>
			/// Gets the default.
			/// </summary>
			/// <value>
			/// The default.
			/// </value>
			public object Default => null;

			/// <summary>
			/// Gets a value indicating whether this <see cref="IValueItem"/> is required.
			/// </summary>
			/// <value>
			///   <c>true</c> if required; otherwise, <c>false</c>.
			/// </value>
			public bool Required { get; private set; }

			/// <summary>
			/// Gets this value as a string.
			/// </summary>
			/// <value>
			/// The object string.
			/// </value>
			public string ObjectString { get => this.Value; }

			/// <summary>
			/// Gets the value.
			/// </summary>
			/// <value>
			/// The value.
			/// </value>
			public string Value { get; private set; }

			/// <summary>
			/// Gets the regular expression.
			/// </summary>
			/// <value>
			/// The regular expression.
			/// </value>
			public string Regex { get; private set; }

			/// <summary>
			/// Gets the mask.
			/// </summary>
			/// <value>
			/// The mask.
			/// </value>
			public string Mask { get; private set; }

			/// <summary>
			/// Gets the minimum length.
			/// </summary>
			/// <value>
			/// The minimum length.
			/// </value>
			public int? MinLength { get; private set; }

			/// <summary>
			/// Gets the maximum length.
			/// </summary>
			/// <value>
			/// The maximum length.
			/// </value>
			public int? MaxLength { get; private set; }
		}

		/// <summary>
		/// Class: ReportSectionElement
		/// Represents an section element.
		/// </summary>
		/// <seealso cref="BRINEMEX.Infrastructure.Interfaces.IStructureLive" />
		[DebuggerDisplay("{BRINEMEX.Infrastructure.IDT.Print(ID),nq}")]
		protected class ReportSectionElement : IStructureLive
		{
			/// <summary>
			/// The children
			/// </summary>
			private readonly List<IStructureLive> _Children = new List<IStructureLive>();

			/// <summary>
			/// The values
			/// </summary>
			private readonly List<IValueItem> _Values = new List<IValueItem>();

			/// <summary>
			/// Initializes a new instance of the <see cref="ReportSectionElement"/> class.
			/// </summary>
			private ReportSectionElement()
			{
				// Defaults shared by every public constructor, which all chain here before ID and
				// Template are set.
				this.Link = null;
				this.Template = false;
				this.IsRelevant = true;
				this.MaxOccurs = null;
				this.IsVisible = true;
				this.IsRemoved = false;
				this.Page = null;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ReportSectionElement"/> class.
			/// </summary>
			/// <param name="identifier">The identifier.</param>
			/// <param name="instance">The instance.</param>
			public ReportSectionElement(string identifier, short? instance = null)
				: this()
			{
				// Instance 0 marks the element as a template, which is why the applicant heading
				// element in BuildStepOrganizeParts is built with 0 and real applicants use their
				// own ID.
				this.ID = IDT.FromString(identifier, instance);
				if (instance.HasValue && instance.Value == 0)
					this.Template = true;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ReportSectionElement"/> class.
			/// </summary>
			/// <param name="identifier">The identifier.</param>
			/// <param name="instance">The instance.</param>
			/// <param name="elements">The elements.</param>
			public ReportSectionElement(string identifier, short? instance, params IStructureLive[] elements)
				: this(identifier, instance) => this._Children.AddRange(elements);

			/// <summary>
			/// Initializes a new instance of the <see cref="ReportSectionElement"/> class.
			/// </summary>
			/// <param name="identifier">The identifier.</param>
			/// <param name="instance">The instance.</param>
			/// <param name="values">The values.</param>
			public ReportSectionElement(string identifier, short? instance, params IValueItem[] values)
				: this(identifier, instance) => this._Values.AddRange(values);

			/// <summary>
			/// Gets the children.
			/// </summary>
			/// <value>
			/// The children.
			/// </value>
			public IEnumerable<IStructureItem> Children => this._Children;

			/// <summary>
			/// Gets the TOC links.
			/// </summary>
			/// <value>
			/// The TOC links.
			/// </value>
			public IEnumerable<ITocHelper> TocLinks => Enumerable.Empty<ITocHelper>();

			/// <summary>
			/// Gets the values.
			/// </summary>
			/// <value>
			/// The values.
			/// </value>
			public IEnumerable<IValueItem> Values => this._Values;

			/// <summary>
			/// Gets the expressions.
			/// </summary>
			/// <value>
			/// The expressions.
			/// </value>
			public IEnumerable<IExpression> Expressions => Enumerable.Empty<IExpression>();

			/// <summary>
			/// Gets the rules.
			/// </summary>
			/// <value>
			/// The rules.
			/// </value>
			public IEnumerable<IValidationProperty> Rules => Enumerable.Empty<IValidationProperty>();

			/// <summary>
			/// Gets the notes.
			/// </summary>
			/// <value>
			/// The notes.
			/// </value>
			public IEnumerable<IStructureNote> Notes => Enumerable.Empty<IStructureNote>();

			/// <summary>
			/// Gets the relevance.
			/// </summary>
			/// <value>
			/// The relevance.
			/// </value>
			public IRelevance Relevance => EmptyRLC.Instance;

			/// <summary>
			/// Gets the link to a helper structure.
			/// </summary>
			/// <value>
			/// The link.
			/// </value>
			public IStructureHelper Link { get; set; }

			/// <summary>
			/// Gets a value indicating whether this instance is static.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance is static; otherwise, <c>false</c>.
			/// </value>
			public bool Static => false;

			/// <summary>
			/// Gets a value indicating whether this instance is a template.
			/// </summary>
			/// <value>
			///   <c>true</c> if template; otherwise, <c>false</c>.
			/// </value>
			public bool Template { get; set; }

			/// <summary>
			/// Gets a value indicating whether this instance is relevant.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance is relevant; otherwise, <c>false</c>.
			/// </value>
			public bool IsRelevant { get; set; }

			/// <summary>
			/// Gets the maximum occurs.
			/// </summary>
			/// <value>
			/// The maximum occurs.
			/// </value>
			public short? MaxOccurs { get; set; }

			/// <summary>
			/// Gets a value indicating whether this instance is visible.
			/// This indicates if the current element should be rendered to the screen.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
			/// </value>
			public bool IsVisible { get; set; }

			/// <summary>
			/// Gets a value indicating whether this instance is removed.
			/// </summary>
			/// <value>
			///   <c>true</c> if this instance is removed; otherwise, <c>false</c>.
			/// </value>
			public bool IsRemoved { get; set; }

			/// <summary>
			/// Gets the page.
			/// </summary>
			/// <value>
			/// The page.
			/// </value>
			public string Page { get; set; }

			/// <summary>
			/// Adds a child item.
			/// </summary>
			/// <param name="item">The item.</param>
			public void AddChild(IStructureItem item)
			{
				// Only IStructureLive items are stored, because _Children is typed to that
				// interface.
				if (item is IStructureLive live)
					this._Children.Add(live);
			}

			/// <summary>
			/// Removes a child item.
			/// </summary>
			/// <param name="item">The item.</param>
			public void RemoveChild(IStructureItem item)
			{
				// Removal uses List.Remove, so only the first matching reference is taken out.
				if (item is IStructureLive live)
					this._Children.Remove(live);
			}

			/// <summary>
			/// Adds a note.
			/// </summary>
			/// <param name="note">The note.</param>
			public void AddNote(IStructureNote note)
			{
			}

			/// <summary>
			/// Removes a note.
			/// </summary>
			/// <param name="note">The note.</param>
			public void RemoveNote(IStructureNote note)
			{
			}

			/// <summary>
			/// Adds a TOC link.
			/// </summary>
			/// <param name="tocLink">The toc link.</param>
			/// <returns>Whether the toc link was added or not.</returns>
			public bool AddTocLink(ITocHelper tocLink) => false;

			/// <summary>
			/// Removes a TOC link.
			/// </summary>
			/// <param name="tocLink">The toc link.</param>
			/// <returns>Whether the toc link was removed or not.</returns>
			public bool RemoveTocLink(ITocHelper tocLink) => false;

			/// <summary>
			/// Gets the value.
			/// </summary>
			/// <param name="field">The field.</param>
			/// <returns>IValueLive.</returns>
			public IValueLive GetVal(byte field) => this._Values.OfType<IValueLive>().FirstOrDefault(x => x.ID == field);

			/// <summary>
			/// Gets the value by an object parameter.
			/// </summary>
			/// <param name="any">Any.</param>
			/// <returns>IValueLive.</returns>
			/// <exception cref="System.NotSupportedException"></exception>
			public IValueLive GetValBy(object any) => throw new System.NotSupportedException();

			/// <summary>
			/// Cleans the up.
			/// </summary>
			/// <exception cref="System.NotSupportedException"></exception>
			public void CleanUp() => throw new System.NotSupportedException();

			/// <summary>
			/// Determines whether the specified context should to include this element.
			/// </summary>
			/// <param name="context">The context.</param>
			/// <returns>
			///   <c>true</c> if the specified context is relevant; otherwise, <c>false</c>.
			/// </returns>
			public bool FilterSelf(IRelevanceContext context) => false;

			/// <summary>
			/// Gets the relevant children.
			/// </summary>
			/// <param name="context">The context.</param>
			/// <returns>IEnumerable&lt;IStructureItem&gt;.</returns>
			public IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context) => Enumerable.Empty<IStructureItem>();

			#region Properties

			/// <summary>
			/// Gets the identifier.
			/// </summary>
			/// <value>
			/// The identifier.
			/// </value>
			public Identifier ID { get; private set; }

			#endregion Properties
		}
	}
}
