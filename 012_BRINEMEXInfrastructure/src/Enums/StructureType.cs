namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Data structures hold stored data; Pseudo ones do not.
    /// </summary>
    public enum StructureType : byte
    {
        Data = 0,
        Pseudo
    }
}
