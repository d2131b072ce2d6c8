namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Key kinds of an identifier part.
    /// </summary>
    public enum PartKey : byte
    {
        ID = 0,
        Keyword,
        Group,
        Enum,
        Instance,
        Type
    }
}
