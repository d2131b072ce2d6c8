namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Scope a relevance check applies to.
    /// </summary>
    public enum RelevanceType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        JUR = Jurisidiction,
        Jurisidiction = 0,
        Jur = Jurisidiction,
        Applicant,
        APP = Applicant,
        Structure,
        STR = Structure,
        // Names the other parts use that this list lacked (new values).
        Category = 3,
    }
}
