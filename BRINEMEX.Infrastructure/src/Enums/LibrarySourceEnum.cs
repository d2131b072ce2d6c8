namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Library a component comes from; Default is 0.
    /// </summary>
    public enum LibrarySourceEnum : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        UseTypeDefault = Default,
        Default = 0,

        WIGL = 1,
        WxglCab = WIGL,
        XIGL = 2,
        XmlSource = XIGL,
        VR = 3,
        NX = 4,
        NxglStatic = NX,
        // Names the other parts use that this list lacked (new values).
        HtmlSource = 5,
    }
}
