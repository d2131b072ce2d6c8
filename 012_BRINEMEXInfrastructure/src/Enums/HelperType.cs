namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Kind of helper; NA is the default.
    /// </summary>
    public enum HelperType : byte
    {
        NA,
        Root,
        Toc,
        Global,
        Structure,
        Value,
        Layout,
        Notify
    }
}
