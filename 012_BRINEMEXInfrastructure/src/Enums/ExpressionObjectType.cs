namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Where an expression object is looked up.
    /// </summary>
    public enum ExpressionObjectType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        None = Root,
        V = Root,
        Root = 0,
        D = Global,
        Global = 1,
        Data = Global,
        Keyword = 2,
        G = Keyword,
        Settings = Keyword,
        Toc = 3,
        Host = Toc,
        S = Toc,
        // Names the other parts use that this list lacked (new values).
        Header = 4,
    }
}
