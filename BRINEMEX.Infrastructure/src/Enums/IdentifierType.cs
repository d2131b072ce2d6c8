namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Kind of item an identifier refers to.
    /// </summary>
    public enum IdentifierType : byte {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        Applicant = 0,
        Plan = 1,
        Global = 2,
        Hypercube = Toc,
        Index = Toc,
        Node = Toc,
        Toc = 3,
        PageIndex = Toc,
        ReferenceDictionary = Toc,
        Data = Structure,
        DataIdentifier = Structure,
        DataItem = Structure,
        Item = Structure,
        Keyword = Structure,
        Structure = 4,
        KeywordOccurrence = Structure,
        Real = Structure,
        Field = 5,
        Result = 6,
        None = 7,
        PART = Partial,
        Partial = 8,
        Value = 9,
        // Names the other parts use that this list lacked (new values).
        Enum = 10,
        FormID = 11,
        Full = 12,
        IdentResponse = 13,
        LibraryNode = 14,
        Report = 15,
    }
}
