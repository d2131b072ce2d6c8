namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// DDM-diagnostic type
    /// </summary>
    public enum DDMReportType
    {
        /// <summary>
        /// Immediate is 0, so it is the default.
        /// </summary>
        Immediate,
        Full
    }
}
