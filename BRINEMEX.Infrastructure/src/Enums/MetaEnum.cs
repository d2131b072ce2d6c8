namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Kind of metadata text.
    /// </summary>
    public enum MetaEnum: byte
    {
        Name,
        MetaName = Name,
        Description,
        Help,
        System,
        // Names the other parts use that this list lacked (new values).
        HelpHref = 4,
    }
}
