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
        Notify,
        // Names the other parts use that this list lacked (new values).
        Base = 8,
        Field = 9,
        Variable = 11,
        Header = Root,
    }
}
