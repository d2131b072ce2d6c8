/*
 * Turns the XML document held by an AFRFileProvider into IStructureData by running it through a
 * two-step mapping program. The first step applies the AFRT1-XF map and the second the XF-BRINEMEX
 * map, with output checked against a schema from the same mapping package. Import first adds
 * configured parameters to the import context, and the base importer then calls ReadXml. Each
 * mapping step gets global parameters from UpdateContext, built from that import context. The
 * Convert methods let the importer also be used as a provider-to-structure converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using Modules.T1.Conversions.FENVALIN.Extensions;
using Modules.T1.Conversions.FENVALIN.MappingExtensions;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Conversions.BRINEMEX;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Utilities.Tools;

using static BRINEMEX.IO.MappingCore;

namespace Modules.T1.Conversions.AFR
{
	public class AFRMapImporter : StructureDataXmlPartialImporter,
		IConvertTo<IEnumerable<IStructureData>>,
		IDataConverter<IFileProviderEx, IEnumerable<IStructureData>>
	{
		private const string AFRT1_XF_Map = "AFRT1-XF";
		private const string XF_BRINEMEX_Map = "XF-BRINEMEX";

		private const string StructureXSD = "Structure_.xsd";

		public AFRMapImporter(string name) : base(name)
		{
			this.RemoveEmptyEntries = true;
		}

		public TaxTypeEnum TaxType { get { return TaxTypeEnum.T1; } }

		public override bool IsSupported(IFileProviderEx provider)
		{
			// Besides the base checks, only AFRFileProvider instances are accepted, because
			// ReadXml reads their pre-parsed Document.
			return base.IsSupported(provider) && provider is AFRFileProvider;
		}

		public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
		{
			context.TryAddParameters(Configure.Parameters);

			return base.Import(provider, context);
		}

		protected override XElement ReadXml(IFileProviderEx provider, IImportContext context)
		{
			if (!this.IsSupported(provider))
				throw new ConversionException(ConversionErrorCode.Operation_is_not_supported);

			var afrProvider = provider as AFRFileProvider;
			XElement result = null;

			try
			{
				XDocument doc = afrProvider.Document;

				// Fix name of node for Correspondence type packages
				if (doc.Root.Name.LocalName == "EFileIndividualIncomeTaxDataItem")
					doc.Root.Name = XName.Get("IndividualIncomeTaxDataItem", doc.Root.Name.NamespaceName);

				// The name is built from the importer's T1 tax type and the context year: for a
				// year Y it is "T1-Y-AFR.DT".
				var resourceName = GetResourceName(context.TaxYear);
				var mpkgFile = GetMappingPackageFile(context.TaxType, context.TaxYear, context.Version, resourceName)
								?? throw new ConversionException(ConversionErrorCode.Resource_was_not_found, resourceName);

				var compiler = NewDefaultMappingCompiler()
					.RegisterCustomFunctions(x => CustomFunctionFactory.Functions(x))
					.RegisterCustomMethods();
				
				result = StartProgramFrom(mpkgFile, compiler)
					.StartDownStep(AFRT1_XF_Map)
					.SetContextUpdater(ctx => { UpdateContext(ctx, context, compiler); })
					.EndStep()
					.StartUpStep(XF_BRINEMEX_Map)
					.SetContextUpdater(ctx => { UpdateContext(ctx, context, compiler); })
					.AddOutputSchema(String.Empty, mpkgFile.GetSchemaFile(StructureXSD))
					.EndStep()
					.Transform(doc);
			}
			catch (ConversionException)
			{
				throw;
			}
			catch (Exception eX)
			{
				throw new ConversionException(ConversionErrorCode.Cant_convert_file, eX);
			}

			return result;
		}

		private static void UpdateContext(MappingContext context, IImportContext importContext, IMappingCompiler compiler)
		{
			// Language falls back to English when the context has none.
			context.AddGlobalParameter("TaxType", $"{importContext.TaxType}");
			context.AddGlobalParameter("TaxYear", importContext.TaxYear);
			context.AddGlobalParameter("Language", $"{importContext.GetLanguage() ?? LanguageEnum.English}");

			// When prov is absent, province keeps its default of 0, and the jurisdiction lookup
			// below is skipped.
			if (importContext.TryGetGlobalValue<int>("prov", out int province))
				context.AddGlobalParameter("prov", province);

			// An explicit provResidence wins; otherwise it is derived from the province's
			// jurisdiction, but only for a positive province code.
			if (!importContext.TryGetGlobalValue<string>("provResidence", out string provResidence) && province > 0)
			{
				var jurisdiction = ConversionCore.GetKeywordDictionary(importContext).GetJurisdiction(province);

				provResidence = $"{jurisdiction}";
			}
			context.AddGlobalParameter("provResidence", provResidence);

			// All remaining global values and the language's resource strings are added after the
			// explicit parameters above.
			context.TryAddParameters(importContext.GlobalValues);
			context.TryAddParameters(MappingResourceFactory.GetResourceStrings(compiler, importContext.GetLanguage()));
		}

		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			return DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);
		}

		public bool CanConvertTo(Type destinationType, IConversionContext context)
		{
			return this.CanConvert(typeof(IFileProviderEx), destinationType, context);
		}

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			object destination = null;

			if (this.CanConvert(sourceType, destinationType, context))
			{
				// Only provider sources to a structure sequence produce a result; other
				// destinations for a provider return null, and non-provider sources throw.
				if (source is IFileProviderEx providerEx)
				{
					if (destinationType.Matches<IEnumerable<IStructureData>>())
					{
						destination = this.Convert(providerEx, Null.As<IEnumerable<IStructureData>>(), context);
					}
				}
				else
				{
					throw new NotImplementedException();
				}
			}

			return destination;
		}

		public IEnumerable<IStructureData> Convert(IFileProviderEx source, IEnumerable<IStructureData> destination, IConversionContext context)
		{
			// The check tests provider-to-destination support against this class's implemented
			// interfaces; on success the conversion context is turned into an import context and
			// Import runs.
			if (this.CanConvertTo(typeof(IEnumerable<IStructureData>), context))
			{
				var impSource = ConversionContext.ConvertToImportContext(context);
				destination = this.Import(source, impSource);
			}

			return destination ?? Enumerable.Empty<IStructureData>();
		}

		protected string GetResourceName(short year)
		{
			return GetResourceName(this.TaxType, year);
		}

		protected static string GetResourceName(TaxTypeEnum type, short year)
		{
			return $"{type}-{year}-AFR.DT";
		}
	}
}
