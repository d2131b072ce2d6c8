/*
 * Treats two tax contexts, or two keyword dictionaries cast to tax contexts, as equal when tax
 * mode, year and language all match. KeywordDictionaryStore keys its cache with it.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace Modules.T2.Conversions.AFR.Helpers
{
    internal class KeywordDictionaryEqualityComparer : IEqualityComparer<IKeywordDictionary>, IEqualityComparer<ITaxContext>
    {
        public bool Equals(ITaxContext x, ITaxContext y)
        {
            var xMode = x?.TaxMode;
            var yMode = y?.TaxMode;
            // Two nulls compare equal, since each lifted comparison then sees null on both sides.
            if (xMode == yMode)
            {
                int? xYear = x?.Year;
                int? yYear = y?.Year;
                if (xYear == yYear)
                {
                    var xLanguage = x?.Language;
                    var yLanguage = y?.Language;
                    return xLanguage == yLanguage;
                }
            }
            return false;
        }

        public bool Equals(IKeywordDictionary x, IKeywordDictionary y)
        {
            return Equals((ITaxContext)x, (ITaxContext)y);
        }

        public int GetHashCode(ITaxContext obj)
        {
            if (obj == null)
                return 0;

            // The hash comes from a TaxContext.Copy, so it rests on TaxContext's own GetHashCode.
            // That hash must agree whenever mode, year and language match, or cache lookups miss.
            var copy = TaxContext.Copy(obj);
            return copy.GetHashCode();
        }

        public int GetHashCode(IKeywordDictionary obj)
        {
            return GetHashCode((ITaxContext)obj);
        }
    }
}
