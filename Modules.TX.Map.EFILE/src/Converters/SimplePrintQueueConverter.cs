/*
 * Produces SimplePrintQueueData from three kinds of input: XML text, an XElement, or an
 * xReturnData. Text is parsed into an element. An element is routed by its local name: it is
 * wrapped directly when it is XF, or turned into xReturnData and passed on when it is xReturnData.
 * An xReturnData is serialized to XML, run through the named down step of a mapping package chosen
 * from the context's tax type, tax year and version, and the mapped element is wrapped. Context
 * entries reach the mapping program as global parameters, with tax type and tax year set
 * explicitly.
 */
#region

using System;
using System.Xml.Linq;
using Modules.TX.Map.EFILE.Extensions;
using Modules.TX.Map.EFILE.Infrastructure;
using Modules.TX.Map.EFILE.Models;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Tools;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Calc;

#endregion

namespace Modules.TX.Map.EFILE.Converters
{
	public class SimplePrintQueueConverter : IDataConverter<string, SimplePrintQueueData>,
	                                         IDataConverter<XElement, SimplePrintQueueData>,
	                                         IDataConverter<xReturnData, SimplePrintQueueData>
	{
		public SimplePrintQueueConverter(string packageName, string mapName)
		{
			_PackageName = packageName ?? throw new ArgumentNullException(nameof(packageName));
			_DownMapName = mapName ?? throw new ArgumentNullException(nameof(mapName));
		}

		#region CanConvert Override
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			if (this.ImplementsConversion(sourceType, destinationType))
				return true;

			return false;
		}
		#endregion

		/// <summary>
		/// Dispatches on the runtime type of the source. Unsupported pairs, null sources and other
		/// types all return null.
		/// </summary>
		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			//Check constraints
			if (CanConvert(sourceType, destinationType, context))
			{
				switch (source)
				{
					case string sourceData:
						return Convert(sourceData, null, context);
					case XElement sourceData:
						return Convert(sourceData, null, context);
					case xReturnData sourceData:
						return Convert(sourceData, null, context);
				}
			}

			return null;
		}

		/// <summary>
		/// XElement.Parse throws on malformed text, so bad input fails here before any mapping is
		/// attempted.
		/// </summary>
		public SimplePrintQueueData Convert(string source, SimplePrintQueueData destination, IConversionContext context)
		{
			var transformed = ConvertToXml(source);

			destination = Convert(transformed, null, context);

			return destination;
		}

		public SimplePrintQueueData Convert(XElement source, SimplePrintQueueData destination, IConversionContext context)
		{
			// A null element returns the destination argument unchanged, which is null when
			// reached from the text overload or the untyped overload.
			if (source != null)
			{
				switch (source.Name.LocalName)
				{
					// An xReturnData element goes through the typed overload and so gets mapped;
					// an XF element is wrapped as it stands, with no mapping.
					case "xReturnData":
						var xrdata = _XrdConverter.Convert(source, null, context);
						destination = Convert(xrdata, null, context);
						break;
					case "XF":
						destination = SimplePrintQueueData.Create(source);
						break;
					default:
						// Any other root name fails, using the element's full name as the message.
						throw new NotImplementedException(source.Name.ToString());
				}
			}

			return destination;
		}

		/// <summary>
		/// Destination is not read; a new SimplePrintQueueData wraps the mapped element.
		/// </summary>
		public SimplePrintQueueData Convert(xReturnData source, SimplePrintQueueData destination, IConversionContext context)
		{
			var transformed = ConvertToXml(source, context);

			transformed = ApplyMapping(transformed, context);

			destination = SimplePrintQueueData.Create(transformed);

			return destination;
		}

		private XElement ConvertToXml(xReturnData source, IConversionContext context)
		{
			return _XmlConverter.Convert(source, null, context);
		}

		private XElement ConvertToXml(string source)
		{
			return XElement.Parse(source);
		}

		private XElement ApplyMapping(XElement source, IConversionContext context)
		{
			// The lookup uses the name Configure.GetMappingPackageName returns for this context,
			// not _PackageName directly.
			string packageName = Configure.GetMappingPackageName(_PackageName, context);

			MappingPackageFile packageFile = MappingCore.GetMappingPackageFile(context.GetTaxType(),
			                                                                   context.GetTaxYear(),
			                                                                   context.GetVersion(),
			                                                                   packageName);

			// The compiler and its custom functions are rebuilt on each call.
			var comp = MappingCore.NewDefaultMappingCompiler()
			                      .RegisterFunctions(CustomFunctionFactory.Functions);

			// Runs the down step named by the constructor's map name, where the Efile converters
			// run an up step.
			XElement result = MappingCore.StartProgramFrom(packageFile, comp)
			                             .SetValidationHandler(OnValidateXmlSchemaHandler)
			                             .StartDownStep(_DownMapName)
			                             .SetContextUpdater(ctx => UpdateContext(ctx, context))
			                             .EndStep()
			                             .Transform(source);

			return result;
		}

		#region XML Validation
		private static void OnValidateXmlSchemaHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
		{
		}
		#endregion

		#region Mapping Context Functions
		/// <summary>
		/// Tax type goes in as text and tax year as returned. Other entries follow: the
		/// IPrintQueueParagraphData entry as a typed extension object, and the rest as global
		/// parameters under their own keys.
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
		/// Two instances of the same converter class. One is used as xReturnData to XElement for
		/// serializing, the other as XElement to xReturnData for reading an xReturnData element.
		/// </summary>
		private readonly IDataConverter<xReturnData, XElement> _XmlConverter = new xReturnDataConverter();

		private readonly IDataConverter<XElement, xReturnData> _XrdConverter = new xReturnDataConverter();

		private readonly string _PackageName;

		private readonly string _DownMapName;
		#endregion
	}
}
