namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Data structures hold stored data; Pseudo ones do not.
    /// </summary>
    public enum StructureType : byte
    {
        Data = 0,
        Pseudo,
        // Names the other parts use that this list lacked (new values).
        Initial = 2,
        Litany = 3,
        Relevancy = 4,
    }
}
