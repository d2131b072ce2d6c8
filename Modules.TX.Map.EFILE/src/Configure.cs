/*
 * Registers named converter factories in a container through the supplied delegate, one for each
 * e-file form plus one for the simple print queue. Each factory chains converters with
 * ThenConvertTo: raw bytes or PrintQueueData go to xReturnData, then to SimplePrintQueueData, then
 * to JSON or XML e-file output. DataConverterFactory hands out the first converter whose
 * CanConvert accepts the request, so the order of the chains passed to it is the lookup order.
 * GetMappingPackageName derives a mapping package name from the tax type and year held in the
 * conversion context.
 */
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Configuration;
using BRINEMEX.Infrastructure.Interfaces.Providers;

using BRINEMEX.Portable.Calc;

using Modules.TX.Map.EFILE.Converters;
using Modules.TX.Map.EFILE.Extensions;
using Modules.TX.Map.EFILE.Models;

namespace Modules.TX.Map.EFILE {
    public static class Configure {
        public const string SchemasFormsFolderName = "Schemas-Forms";

        /// <summary>
        /// Every form shares package "EF" and down map "XRD-XF" and differs only in its up map;
        /// each bracketed name is its own registration key.
        /// </summary>
        public static void Container( RegisterInstanceDelegate register ) {
            RegisterDataConverterFactory( register, "[EFILET3010]", "EF", "XRD-XF", "XF-T3010" );
            RegisterDataConverterFactory( register, "[EFILET3]", "EF", "XRD-XF", "XF-T3" );
            RegisterDataConverterFactory( register, "[EFILET3M]", "EF", "XRD-XF", "XF-T3M" );
            RegisterDataConverterFactory( register, "[EFILET3RCA]", "EF", "XRD-XF", "XF-T3RCA" );
            // Only this form adds a completion check, which decides IsSuccess by whether the
            // output holds a ForeignIncomeVerificationStatement element.
            RegisterDataConverterFactory( register, "[EFILET1135]", "EF", "XRD-XF", "XF-T1135",
                exd => SuccessOnNonEmptyElementAnyNs( exd, "ForeignIncomeVerificationStatement" ) );
            RegisterDataConverterFactoryForSimplePrintQueue( register, "[SPQ]", "EF", "XRD-XF" );
        }

        /// <summary>
        /// The byte[] and PrintQueueData entry converters are separate PrintQueueConverter
        /// instances typed by the interface they expose, and the same instances are reused in
        /// several chains below.
        /// </summary>
        private static void RegisterDataConverterFactory( RegisterInstanceDelegate register, string name, string packageName, string downMap, string upMap, System.Action<EfileXmlData> onCompleted = null ) {
            IDataConverter<byte[], xReturnData> printQueueBytesData = new PrintQueueConverter();

            IDataConverter<PrintQueueData, xReturnData> printQueueData = new PrintQueueConverter();
            IDataConverter<xReturnData, SimplePrintQueueData> simplePrintQueueData = new SimplePrintQueueConverter( packageName, downMap );
            IDataConverter<SimplePrintQueueData, EfileJsonData> efileJsonData = new EfileJsonConverter( packageName, upMap );
            // OnCompleted is set only on the XML converter, so the JSON chains are not affected by
            // it.
            IDataConverter<SimplePrintQueueData, EfileXmlData> efileXmlData = new EfileXmlConverter( packageName, upMap ) { OnCompleted = onCompleted };

            // The order is JSON chains, XML chains, a standalone xReturnData to
            // SimplePrintQueueData converter, then the chains that stop at SimplePrintQueueData.
            register( typeof( IDataConverterFactory ), name,
                new DataConverterFactory(
                    printQueueBytesData.ThenConvertTo( simplePrintQueueData ).ThenConvertTo( efileJsonData )
                    , printQueueData.ThenConvertTo( simplePrintQueueData ).ThenConvertTo( efileJsonData )
                    , printQueueBytesData.ThenConvertTo( simplePrintQueueData ).ThenConvertTo( efileXmlData )
                    , printQueueData.ThenConvertTo( simplePrintQueueData ).ThenConvertTo( efileXmlData )
                    , new SimplePrintQueueConverter( packageName, downMap )
                    , printQueueBytesData.ThenConvertTo( simplePrintQueueData )
                    , printQueueData.ThenConvertTo( simplePrintQueueData )
                ) );
        }

        /// <summary>
        /// Unlike the form factories, this one has no JSON or XML stage; it ends at
        /// SimplePrintQueueData and also accepts xReturnData directly.
        /// </summary>
        private static void RegisterDataConverterFactoryForSimplePrintQueue( RegisterInstanceDelegate register, string name, string packageName, string downMap ) {
            IDataConverter<byte[], xReturnData> printQueueBytesData = new PrintQueueConverter();

            IDataConverter<PrintQueueData, xReturnData> printQueueData = new PrintQueueConverter();
            IDataConverter<xReturnData, SimplePrintQueueData> simplePrintQueueData = new SimplePrintQueueConverter( packageName, downMap );

            register( typeof( IDataConverterFactory ), name,
                new DataConverterFactory(
                    printQueueBytesData.ThenConvertTo( simplePrintQueueData )
                    , printQueueData.ThenConvertTo( simplePrintQueueData )
                    , simplePrintQueueData
                ) );
        }

        /// <summary>
        /// For a TaxReturn context and package "EF" this yields "TAXRETURN-&lt;tax year&gt;-EF.DT",
        /// upper-cased with the invariant culture.
        /// </summary>
        internal static string GetMappingPackageName( string packageName, IConversionContext context )
        {
            return $"{context.GetTaxType()}-{context.GetTaxYear()}-{packageName}.DT".ToUpperInvariant();
        }

        private static void SuccessOnNonEmptyElement( EfileXmlData data, string elementName, string elementNsName = null ) {
            if( data != null )
                data.IsSuccess = data.Data?.Descendants( System.Xml.Linq.XName.Get( elementName, elementNsName ?? string.Empty ) ).Any() == true;
        }

        /// <summary>
        /// The XPath local-name() test matches the element in any namespace; IsSuccess becomes true
        /// only if at least one such element exists anywhere in the document, overriding the value
        /// set by EfileXmlData.Create.
        /// </summary>
        private static void SuccessOnNonEmptyElementAnyNs( EfileXmlData data, string elementName ) {
            if( data != null )
                data.IsSuccess = data.Data.XPathSelectElement( $"//*[local-name()='{elementName}']" ) != null;
        }
    }
}
