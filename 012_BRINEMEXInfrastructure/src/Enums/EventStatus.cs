namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Severity of a recorded event.
    /// </summary>
    public enum EventStatus : byte
    {
        /// <summary>
        /// Not Applicable
        /// </summary>
        NA,

        /// <summary>
        /// Event Succeeded
        /// </summary>
        Success,

        /// <summary>
        /// Event Succeeded with Warning
        /// </summary>
        Warning,

        /// <summary>
        /// Event Failed
        /// </summary>
        Failure,

        // Information events have a higher severity level than failure because they may have been programmatically handled
        /// <summary>
        /// Information Event
        /// </summary>
        Information = 10
    }
}
