namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Filing agency; starts at 1.
    /// </summary>
    public enum FilingService : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        Federal = CRA,
        CRA = 1, MRQ, TRA,
        // Names the other parts use that this list lacked (new values).
        Administration = 4,
        FormPrint = 5,
        University = 6,
    }
}
