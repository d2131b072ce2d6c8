namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Jurisdiction a form belongs to; starts at 1.
    /// </summary>
    public enum TaxFormJurisdiction : byte
    {
        Federal = 1,
        Quebec = 2,
        Alberta = 3,
        Other = 4,
        // A name the other parts use that this list lacked (a new value).
        NA = 7,
    }
}
