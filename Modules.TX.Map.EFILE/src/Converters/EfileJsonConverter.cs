/*
 * Turns SimplePrintQueueData into EfileJsonData in three steps. First it takes the root element of
 * the source's XML. Then it runs that element through a named up step of a mapping package, chosen
 * from the conversion context's tax type, tax year and version. Finally it serializes the mapped
 * element to a JSON string. The package and map names are fixed at construction and cannot be
 * null. Before the mapping program runs, context entries are copied into it as global parameters,
 * with tax type and tax year set explicitly.
 */
#region

using System;
using System.Xml.Linq;
using Modules.TX.Map.EFILE.Extensions;
using Modules.TX.Map.EFILE.Infrastructure;
using Modules.TX.Map.EFILE.Models;
using Newtonsoft.Json;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Tools;

#endregion

namespace Modules.TX.Map.EFILE.Converters
{
	public class EfileJsonConverter : IDataConverter<SimplePrintQueueData, EfileJsonData>
	{
		public EfileJsonConverter(string packageName, string mapName)
		{
			_PackageName = packageName ?? throw new ArgumentNullException(nameof(packageName));
			_MapName = mapName ?? throw new ArgumentNullException(nameof(mapName));
		}

		#region Convert Functions
		/// <summary>
		/// Returns null rather than throwing when the type pair is not supported or the source is
		/// not a SimplePrintQueueData, which includes a null source.
		/// </summary>
		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			//Check constraints
			if (CanConvert(sourceType, destinationType, context)
			    && source is SimplePrintQueueData sourceData)
			{
				return Convert(sourceData, null, context);
			}

			return null;
		}

		/// <summary>
		/// The destination argument is never read; a new EfileJsonData built from the JSON text
		/// replaces it. Mapping works on XML, and only its result is serialized, so the three steps
		/// must run in this order.
		/// </summary>
		public EfileJsonData Convert(SimplePrintQueueData source, EfileJsonData destination, IConversionContext context)
		{
			var transformed = ConvertToXml(source, context);

			transformed = ApplyMapping(transformed, context);

			destination = EfileJsonData.From(ConvertToJsonString(transformed, context));

			return destination;
		}

		private XElement ConvertToXml(SimplePrintQueueData source, IConversionContext context)
		{
			return source.Data.Root;
		}

		private XElement ApplyMapping(XElement source, IConversionContext context)
		{
			// The lookup uses the name returned by Configure.GetMappingPackageName for this
			// context, not _PackageName directly.
			string packageName = Configure.GetMappingPackageName(_PackageName, context);

			MappingPackageFile packageFile = MappingCore.GetMappingPackageFile(context.GetTaxType(),
			                                                                   context.GetTaxYear(),
			                                                                   context.GetVersion(),
			                                                                   packageName);

			// If no package exists for the tax type, year and version, the conversion ends with
			// FileNotFoundException carrying the looked-up name.
			if (packageFile == null)
				throw new System.IO.FileNotFoundException(packageName);

			// A fresh compiler with the custom functions registered is built on every call, so the
			// converter holds no compiled mapping between conversions.
			var comp = MappingCore.NewDefaultMappingCompiler()
			                      .RegisterFunctions(CustomFunctionFactory.Functions);

			// The updater lambda captures this call's IConversionContext, so each transform gets
			// the parameters of the conversion that started it.
			XElement result = MappingCore.StartProgramFrom(packageFile, comp)
			                             .SetValidationHandler(OnValidateXmlSchemaHandler)
			                             .StartUpStep(_MapName)
			                             .SetContextUpdater(ctx => UpdateContext(ctx, context))
			                             .EndStep()
			                             .Transform(source);

			return result;
		}

		private string ConvertToJsonString(XElement source, IConversionContext context)
		{
			return _XmlJsonConverter.Convert(source, null, context);
		}

		#endregion

		#region XML Validation
		private static void OnValidateXmlSchemaHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
		{
		}
		#endregion

		#region Mapping Context Functions
		/// <summary>
		/// Tax type is passed as its string form and tax year as returned by GetTaxYear. Every
		/// other entry is then copied, with the IPrintQueueParagraphData entry passed as a typed
		/// extension object rather than a plain parameter.
		/// </summary>
		private static void UpdateContext(MappingContext mappingContext, IConversionContext context)
		{
			mappingContext.AddGlobalParameter("TaxType", $"{context.GetTaxType()}");
			mappingContext.AddGlobalParameter("TaxYear", context.GetTaxYear());

			//Copy any other context variables into the map program
			foreach (var kvp in context)
			{
				switch (kvp.Key)
				{
					case "TaxType":
					case "TaxYear":
						//Do not copy TaxType or TaxYear, since we are already doing the above.
						break;
					case "IPrintQueueParagraphData":
						mappingContext.CopyExtensionObject<IPrintQueueParagraphData>(kvp);
						break;
					default:
						mappingContext.AddGlobalParameter(kvp.Key, kvp.Value);
						break;
				}
			}
		}
		#endregion

		#region Data Members
		/// <summary>
		/// Serializes the mapped element into the JSON text that becomes the result.
		/// </summary>
		private readonly IDataConverter<XElement, string> _XmlJsonConverter = new XmlJsonConverter();

		private readonly string _PackageName;

		private readonly string _MapName;

		/// <summary>
		/// Answers from the declared IDataConverter type pair through ImplementsConversion; the
		/// context is not consulted.
		/// </summary>
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			if (this.ImplementsConversion(sourceType, destinationType))
				return true;

			return false;
		}
		#endregion
	}
}
