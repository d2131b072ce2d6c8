/*
 * Reads the G, K and E parts of an identifier as nullable integers through one shared helper.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Common;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class xIdentifierExtensions
    {
        public static int? GetG(this xIdentifier ident)
        {
            return ident.GetIntegerPart(PartKey.G);
        }

        public static int? GetK(this xIdentifier ident)
        {
            return ident.GetIntegerPart(PartKey.K);
        }

        public static int? GetE(this xIdentifier ident)
        {
            return ident.GetIntegerPart(PartKey.E);
        }

        public static int? GetIntegerPart(this xIdentifier ident, PartKey key)
        {
            int? result = null;
            if(ident != null)
            {
                // A null identifier gives null without reading any part. Otherwise the part's
                // value goes through Conversion.ConvertToInteger.
                result = Conversion.ConvertToInteger(ident.GetVal(key));
            }
            return result;
        }
    }
}
