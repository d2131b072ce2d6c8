namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Whether a part is text or a number.
    /// </summary>
    public enum PartType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        Custom = String,
        Fact = String,
        Section = String,
        System = String,
        TocItem = String,
        Type = String,
        Value = String,
        Whole = String,
        X = String,
        Zero = String,
        none = String,
        String = 0,
        Field = Integer,
        ID = Integer,
        Index = Integer,
        Int32 = Integer,
        Keyword = Integer,
        Integer = 1,
        Literal = Integer,
        Meta = Integer,
        Numeric = Integer,
        One = Integer,
        part = Integer,
        typeItem = Integer,
    }
}
