namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Kind of helper; NA is the default.
    /// </summary>
    public enum HelperType : byte
    {
        NA,
        // Header is another name of Root. It stands before Root, so that Enum.ToString() under
        // Mono still prints Root, and [NonSerialized] keeps it out of the DataContract XML, which
        // writes the first member declared for a value.
        [System.NonSerialized] Header = Root,
        Root = 1,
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
    }
}
