namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Kind of metadata text.
    /// </summary>
    public enum MetaEnum: byte
    {
        Name,
        Description,
        Help,
        System,
    }
}
