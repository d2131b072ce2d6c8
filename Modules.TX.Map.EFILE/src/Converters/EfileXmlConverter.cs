/*
 * Maps SimplePrintQueueData to EfileXmlData. It takes the root element of the source's XML,
 * transforms it through the named up step of a mapping package found from the conversion context's
 * tax type, tax year and version, and wraps the result. Once the result is built, an optional
 * OnCompleted callback receives it before it is returned. The package and map names are fixed at
 * construction and cannot be null.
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

#endregion

namespace Modules.TX.Map.EFILE.Converters
{
	public class EfileXmlConverter : IDataConverter<SimplePrintQueueData, EfileXmlData>
	{
        /// <summary>
        /// Called synchronously inside Convert with each finished result; when it is unset, nothing
        /// is called. An exception thrown by the handler propagates out of Convert, and the result
        /// is then not returned.
        /// </summary>
        public Action<EfileXmlData> OnCompleted { get; set; }

		#region Converter Methods
		public EfileXmlConverter(string packageName, string mapName)
		{
			_PackageName = packageName ?? throw new ArgumentNullException(nameof(packageName));
			_MapName = mapName ?? throw new ArgumentNullException(nameof(mapName));
		}

		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			if (this.ImplementsConversion(sourceType, destinationType))
				return true;
			return false;
		}

		/// <summary>
		/// Yields null when the type pair is unsupported or the source is not a
		/// SimplePrintQueueData.
		/// </summary>
		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			if (CanConvert(sourceType, destinationType, context) 
                && source is SimplePrintQueueData sourceData)
			{
				return Convert(sourceData, null, context);
			}

			return null;
		}

		/// <summary>
		/// The incoming destination is ignored and replaced by a new EfileXmlData. The callback
		/// fires only after the mapping has succeeded.
		/// </summary>
		public EfileXmlData Convert(SimplePrintQueueData source, EfileXmlData destination, IConversionContext context)
		{
			var transformed = ConvertToXml(source, context);

			transformed = ApplyMapping(transformed, context);

			destination = EfileXmlData.Create(transformed);
            OnCompletedImpl(destination);

            return destination;
		}
		#endregion

		#region Extra Methods
		private XElement ConvertToXml(SimplePrintQueueData source, IConversionContext context)
		{
			return source.Data.Root;
		}

		private XElement ApplyMapping(XElement source, IConversionContext context)
		{
			string packageName = Configure.GetMappingPackageName(_PackageName, context);

			MappingPackageFile packageFile = MappingCore.GetMappingPackageFile(context.GetTaxType(),
			                                                                   context.GetTaxYear(),
			                                                                   context.GetVersion(),
			                                                                   packageName);

			var comp = MappingCore.NewDefaultMappingCompiler();

			// Custom functions are applied to the compiler by calling the factory directly, rather
			// than through RegisterFunctions.
			CustomFunctionFactory.Functions(comp);

			XElement result = MappingCore.StartProgramFrom(packageFile, comp)
			                             .SetValidationHandler(OnValidateXmlSchemaHandler)
			                             .StartUpStep(_MapName)
			                             .SetContextUpdater(ctx => UpdateContext(ctx, context))
			                             .EndStep()
			                             .Transform(source);

			return result;
		}
		#endregion

		#region XML Validation
		private static void OnValidateXmlSchemaHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
		{
		}
		#endregion

		#region Mapping Context Functions
		/// <summary>
		/// Copies tax type (as text) and tax year first, then every other context entry. The
		/// IPrintQueueParagraphData entry goes in as a typed extension object, and all others go in
		/// as global parameters under their own keys.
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

        /// <summary>
        /// The null-conditional invoke lets the converter run with no subscriber.
        /// </summary>
        private void OnCompletedImpl(EfileXmlData data)
        {
            OnCompleted?.Invoke(data);
        }

		#region Data Members
		private readonly string _PackageName;

		private readonly string _MapName;
		#endregion
	}
}
