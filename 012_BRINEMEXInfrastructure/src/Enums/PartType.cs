namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Whether a part is text or a number.
    /// </summary>
    public enum PartType : byte
    {
        String = 0,
        Integer
    }
}
