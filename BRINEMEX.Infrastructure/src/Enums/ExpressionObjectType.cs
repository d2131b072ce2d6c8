namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Where an expression object is looked up.
    /// </summary>
    public enum ExpressionObjectType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        // [NonSerialized] keeps those out of the DataContract XML of the portable files,
        // which writes the first member declared for a value.
        [System.NonSerialized] None = Root,
        [System.NonSerialized] V = Root,
        Root = 0,
        Header = Root,
        [System.NonSerialized] D = Global,
        [System.NonSerialized] Data = Global,
        Global = 1,
        [System.NonSerialized] G = Keyword,
        [System.NonSerialized] Settings = Keyword,
        Keyword = 2,
        [System.NonSerialized] Host = Toc,
        Toc = 3,
        S = Toc,
    }
}
