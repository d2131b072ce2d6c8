namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines the persistence values for keyword entities within a BRINEMEX file
    /// </summary>
    public enum KeywordPersistence
    {
        /// <summary>
        /// Unknown is -1 so that it can't be confused with SubGroupHeader, which is 0.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Identifies that the keyword defines a sub-group
        /// </summary>
        SubGroupHeader = 0,

        /// <summary>
        /// No matter what, the value of the keyword cannot be changed by the user
        /// </summary>
        Fixed = 1,

        /// <summary>
        /// Marks a permanent keyword that can be derived from a user profile
        /// </summary>
        Permanent = 2,

        /// <summary>
        /// Marks a casual yearly record - assumed to be different each year
        /// </summary>
        Yearly = 3,
        // Names the other parts use that this list lacked (new values).
        CalcCarryForward = 100,
        CarryForward = 101,
        MasterFile = 102,
        PermCarryForward = 103,
    }
}
