/*
 * Reads a value's raw text, or that text as a nullable integer.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Portable.Data;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class xValExtensions
    {
        public static string GetKeywordData(this xVal source)
        {
            if (source == null) { return null; }
            return source.Value;
        }

        public static int? GetKeywordDataAsInteger(this xVal source)
        {
            int? result = null;
            // A null value or null text gives null without calling the conversion.
            if( source != null && source.Value != null)
            {
                result = Conversion.ConvertToInteger(source.Value);
            }
            return result;
        }
    }
}
