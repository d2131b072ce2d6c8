namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Whether a part is text or a number.
    /// </summary>
    public enum PartType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name; [NonSerialized] keeps
        // those out of the DataContract XML of the portable files, which writes the first member
        // declared for a value.
        [System.NonSerialized] Custom = String,
        [System.NonSerialized] Fact = String,
        [System.NonSerialized] Section = String,
        [System.NonSerialized] System = String,
        [System.NonSerialized] TocItem = String,
        [System.NonSerialized] Type = String,
        [System.NonSerialized] Value = String,
        [System.NonSerialized] Whole = String,
        [System.NonSerialized] X = String,
        [System.NonSerialized] Zero = String,
        [System.NonSerialized] none = String,
        String = 0,
        [System.NonSerialized] Field = Integer,
        [System.NonSerialized] ID = Integer,
        [System.NonSerialized] Index = Integer,
        [System.NonSerialized] Int32 = Integer,
        [System.NonSerialized] Keyword = Integer,
        Integer = 1,
        Literal = Integer,
        Meta = Integer,
        Numeric = Integer,
        One = Integer,
        part = Integer,
        typeItem = Integer,
    }
}
