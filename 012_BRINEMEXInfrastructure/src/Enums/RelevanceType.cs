namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Scope a relevance check applies to.
    /// </summary>
    public enum RelevanceType : byte
    {
        Jurisidiction = 0,
        Applicant,
        Structure
    }
}
