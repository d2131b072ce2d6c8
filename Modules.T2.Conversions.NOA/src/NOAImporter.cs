/*
 * Imports the document held by a NOAFileProvider as structure data. Import maps the context tax
 * year to its package year, then the base importer calls ReadXml. ReadXml resolves that year's
 * mapping package and runs the document through two mapping steps. Each step receives global
 * parameters taken from the import context. A provider of the wrong kind or a missing package
 * raises a coded ConversionException, and any other failure during transformation is wrapped as a
 * transformation error.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Conversions.BRINEMEX;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Mapping;
using BRINEMEX.Utilities.Tools;
using Modules.T2.Conversions.NOA.Extensions;

namespace Modules.T2.Conversions.NOA
{
	public class NOAImporter : StructureDataXmlPartialImporter
	{
		private const string NOAT2_XF_Map = "NOAT2-XF";
		private const string XF_BRINEMEX_Map = "XF-BRINEMEX";
		private const string StructureXSD = "Structure_.xsd";

		public NOAImporter(string name) : base(name) => RemoveEmptyEntries = true;

		public TaxTypeEnum TaxType => BRINEMEX.Infrastructure.Enums.TaxTypeEnum.CorporationTax;

		public override bool IsSupported(IFileProviderEx provider)
			=> base.IsSupported(provider) && (provider as NOAFileProvider) != null;

		public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
		{
			// This changes the caller's context, so the package year stays in place after Import
			// returns.
			context.TaxYear = Spec.GetPackageYear(context.TaxYear);

			return base.Import(provider, context);
		}

		protected override XElement ReadXml(IFileProviderEx provider, IImportContext context)
		{
			// The pattern match checks the provider's type and casts it in one step.
			if (!IsSupported(provider) || !(provider is NOAFileProvider noa))
			{
				throw new ConversionException(ConversionErrorCode.ProviderNotSupported);
			}

			XElement element = null;

			try
			{
				XDocument document = noa.Document;

				var resolver = ResolverFactory.GetResolver(context);
				var packageName = Spec.GetPackageName(context.TaxYear);
				var instance = resolver.GetResourceInstance(packageName);

				// A year with no mapping package is reported as MappingNotSupported, with the
				// package name.
				if (instance == null)
				{
					throw new ConversionException(ConversionErrorCode.MappingNotSupported, packageName);
				}

				// The document goes through two steps: NOAT2 to XF, then XF to BRINEMEX, validated
				// against the structure schema.
				element = MappingCore.StartProgramFrom(instance)
						.StartDownStep(NOAT2_XF_Map)
							.SetContextUpdater(ctx => UpdateContext(ctx, context))
						.EndStep()
						.StartUpStep(XF_BRINEMEX_Map)
							.SetContextUpdater(ctx => UpdateContext(ctx, context))
							.AddOutputSchema(string.Empty, MappingCore.LoadSchema(instance, StructureXSD))
						.EndStep()
					.Transform(document);
			}
			catch (ConversionException)
			{
				// Coded conversion errors are rethrown as they are, so only unexpected exceptions
				// become TransformationError.
				throw;
			}
			catch (Exception exception)
			{
				throw new ConversionException(ConversionErrorCode.TransformationError, exception);
			}

			return element;
		}

		/// <summary>
		/// Both mapping steps call this, so each transform sees the same global parameters from the
		/// import context.
		/// </summary>
		private static void UpdateContext(MappingContext context, IImportContext importContext)
		{
			context.AddGlobalParameter("TaxType", string.Format("{0}", importContext.TaxType));
			context.AddGlobalParameter("TaxYear", importContext.TaxYear);
			context.AddGlobalParameter("current-date", string.Format("{0:yyyy-MM-dd}", BRINEMEX.Utilities.Tools.SystemDateTime.Today()));

			string path = importContext.GetGlobalValue<string>("html-file-path");
			// A missing path is passed as an empty string, not null.
			context.AddGlobalParameter("html-file-path", path?? "");

			string yearEnd = importContext.GetGlobalValue<string>("year-end");
			context.AddGlobalParameter("year-end", yearEnd);

			if (!string.IsNullOrEmpty(yearEnd))
			{
				// year-end-year is added only when year-end parses as a date; for example
				// "2020-03-31" gives 2020, and otherwise the transforms get year-end alone.
				if (DateTime.TryParse(yearEnd, out var yearEndDate))
				{
					context.AddGlobalParameter("year-end-year", yearEndDate.Year);
				}
			}
		}
	}
}
