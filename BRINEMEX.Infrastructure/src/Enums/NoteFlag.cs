namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Note flag values sit on a severity scale; System is 100.
    /// </summary>
    public enum NoteFlag : byte {
        NA,
        CheckedFinal = 1,
        Checked = 2,
        Review = 5,
        Error = 8,
        Critical = 9,
        System = 100,
        // Names the other parts use that this list lacked (new values).
        Informational = 101,
    }
}
