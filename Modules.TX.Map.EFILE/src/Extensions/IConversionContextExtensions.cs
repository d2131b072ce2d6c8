/*
 * Reads the "TaxType", "TaxYear" and "Version" entries from a conversion context, accepting
 * several stored forms and falling back to configured defaults.
 */
using System;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace Modules.TX.Map.EFILE.Extensions {
    public static class IConversionContextExtensions {
        public static TaxTypeEnum GetTaxType( this IConversionContext context ) {
            TaxTypeEnum? taxType = null;
            if( context != null ) {
                object tt = context[ "TaxType" ];
                // Accepts the enum itself, its name in any letter case, or an int; any other
                // value, or a null context, gives TaxReturn.
                if( tt is TaxTypeEnum ) {
                    taxType = (TaxTypeEnum)tt;
                } else if( tt is string tts && Enum.TryParse<TaxTypeEnum>( tts, true, out var parsedTaxType ) ) {
                    taxType = parsedTaxType;
                } else if( tt is int ti ) {
                    // The int is narrowed to a byte first, so 257 becomes 1 before the enum cast.
                    taxType = (TaxTypeEnum)( (byte)ti );
                }
            }
            return taxType ?? TaxTypeEnum.TaxReturn;
        }

        public static short GetTaxYear( this IConversionContext context ) {
            short? taxYear = null;
            if( context != null ) {
                // The value goes through dynamic, so it must convert implicitly to short (a short
                // or byte); null falls back to the configured year.
                dynamic ty = context[ "TaxYear" ];
                taxYear = ty;
            }
            return taxYear ?? ConfigValues.Instance.TaxYear;
        }

        public static string GetVersion( this IConversionContext context ) {
            dynamic v = context?[ "Version" ];
            // A null context or value falls back to the configured version and then to "0.1"; a
            // non-string value fails the string cast.
            return (string)v ?? ConfigValues.Instance.Version ?? "0.1";
        }
    }
}
