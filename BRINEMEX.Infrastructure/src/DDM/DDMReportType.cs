namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// DDM-diagnostic type
    /// </summary>
    public enum DDMReportType
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        /// <summary>
        /// Immediate is 0, so it is the default.
        /// </summary>
        Message = Immediate,
        Immediate = 0,
        Full,
        Normalized = Full,
    }
}
