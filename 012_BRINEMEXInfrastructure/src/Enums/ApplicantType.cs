namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Starts at 1, so a zero value is no applicant type.
    /// </summary>
    public enum ApplicantType : byte { Head = 1, Spouse, Dependant }
}
