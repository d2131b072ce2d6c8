/*
 * Tax data item carrying an enum ID, a TaxJurisdiction and a string value.
 */
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Keywords
{
    public interface IAltJData : ITaxDataItem
    {
        int EnumID { get; }
        TaxJurisdiction Jurisdiction { get; }
        string Value { get; }
    }
}
