namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Keyword IDs that the file format reserves. They appear in stored files, so they must never
    /// be renumbered or reused.
    /// </summary>
    public static class ReservedKeywordID
    {
        /// <summary>
        /// Applicant ID field in BRINEMEX file.
        /// </summary>
        public const int APPLICANT_ID = 100;

        /// <summary>
        /// Internal header of XML subgroup.
        /// </summary>
        public const int SUB_GROUP_HEADER = 9988;

        /// <summary>
        /// Internal end-of-data marker for subgroups.
        /// </summary>
        public const int SUB_GROUP_SENTINEL = 9989;

        /// <summary>
        /// Internal header of XML group.
        /// </summary>
        public const int GROUP_HEADER = 9998;

        /// <summary>
        /// Internal end-of-data marker for groups.
        /// </summary>
        public const int GROUP_SENTINEL = 9999;

        /// <summary>
        /// Keyword applied to Applicant and Plan BRINEMEX groups that displays the last
        /// page the user viewed and its jurisdiction.
        /// </summary>
        public const int CURSPOR_POSITION = 9990;

        /// <summary>
        /// Tax forms complete and application progress bar percentage.
        /// </summary>
        public const int PROGRESS = 12502;

        /// <summary>
        /// Jurisdiction starting marker for calculating tax form complete percentage.
        /// </summary>
        public const int JURISDICTION_START = 9950;

        /// <summary>
        /// Jurisdiction ending marker for calculating tax form complete percentage.
        /// </summary>
        public const int JURISDICTION_END = 9970;

        /// <summary>
        /// Stores gate answers in the file regardless of whether they impact the return.
        /// </summary>
        public const int GATE_COMMAND = 9901;

        /// <summary>
        /// User provided file notes.
        /// </summary>
        public const int NOTES_GROUP = 9905;

        /// <summary>
        /// Value previously stored in this keyword was a bitmask used
        /// to store information about check printing statuses.
        /// </summary>
        public const int FLAG_STATUS = 9925;
    }
}
