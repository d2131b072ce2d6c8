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
        // Names the other parts use that this list lacked (new values).
        FederalAndState = 5,
        MultiState = 6,
        NA = 7,
    }
}
