namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Severity of a recorded event.
    /// </summary>
    public enum EventStatus : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        /// <summary>
        /// Not Applicable
        /// </summary>
        NA,

        /// <summary>
        /// Event Succeeded
        /// </summary>
        Succeeded = Success,
        Success = 1,
        Succes = Success,

        /// <summary>
        /// Event Succeeded with Warning
        /// </summary>
        Warning,

        /// <summary>
        /// Event Failed
        /// </summary>
        Failure,
        Error = Failure,

        // Information events have a higher severity level than failure because they may have been programmatically handled
        /// <summary>
        /// Information Event
        /// </summary>
        Information = 10,
        // Names the other parts use that this list lacked (new values).
        Active = 11,
        Complete = 12,
        Healed = 13,
    }
}
