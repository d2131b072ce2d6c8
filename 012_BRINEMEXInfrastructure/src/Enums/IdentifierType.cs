namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Kind of item an identifier refers to.
    /// </summary>
    public enum IdentifierType : byte {
        Applicant = 0,
        Plan = 1,
        Global = 2,
        Toc = 3,
        Structure = 4,
        Field = 5,
        Result = 6,
        None = 7,
        Partial = 8,
        Value = 9
    }
}
