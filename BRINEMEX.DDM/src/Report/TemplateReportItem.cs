namespace BRINEMEX.DDM.Report
{
	using System;
	using BRINEMEX.Infrastructure;
	using BRINEMEX.Infrastructure.DDM;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Interfaces;

	/// <summary>
	/// Represents a template for a section runtime.
	/// Instances use this template to create specific runtime instances.
	/// </summary>
	internal class TemplateReportItem : BaseReportItem
	{
		/// <summary>
		/// The next instance
		/// </summary>
		private short _NextInstance = 1;

		/// <summary>
		/// Initializes a new instance of the <see cref="TemplateReportItem"/> class.
		/// </summary>
		/// <param name="itemId">The item identifier.</param>
		protected TemplateReportItem(string itemId)
			: base(IDT.FromSingle(IdentifierType.Report, PartType.Section, PartKey.Title, itemId, 0))
		{
			// The template sits at instance 0 of the item id; the clones it creates are numbered
			// from 1 upward. It displays no diagnostic and must not block the report's statuses, so
			// its type is Information (the default, 0, is Error).
			this.Template = true;
			this.Type = DiagnosticType.Information;
			this.ItemId = itemId;
		}

		/// <summary>
		/// Gets the item identifier.
		/// </summary>
		/// <value>
		/// The item identifier.
		/// </value>
		protected string ItemId { get; private set; }

		/// <summary>
		/// Creates the specified item identifier.
		/// </summary>
		/// <param name="itemId">The item identifier.</param>
		/// <returns>IReportItem.</returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		internal static IReportItem Create(string itemId)
		{
			// Throws for an empty id as well as a null one, matching the check in the
			// ReportSection constructor.
			if (string.IsNullOrEmpty(itemId)) throw new ArgumentNullException();
			else return new TemplateReportItem(itemId);
		}

		/// <summary>
		/// Clones the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>IReportItem.</returns>
		internal IReportItem Clone(IStructureItem item) => CalcReportItem.Create(item);

		/// <summary>
		/// Clones the specified diagnostic.
		/// </summary>
		/// <param name="diagnostic">The diagnostic.</param>
		/// <returns>IReportItem.</returns>
		internal IReportItem Clone(IDisplayableDiagnostic diagnostic) => DDMReportItem.Create(diagnostic, this.ItemId, this._NextInstance++);
	}
}
