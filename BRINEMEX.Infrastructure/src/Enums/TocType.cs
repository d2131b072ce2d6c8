namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Kind of table-of-contents node.
    /// </summary>
    public enum TocType : byte {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name; [NonSerialized] keeps
        // those out of the DataContract XML of the portable files, which writes the first member
        // declared for a value.
        Root = 0,
        Gate = 1,
        Set = 2,
        FormSet = Set,
        [System.NonSerialized] Standard = Page,
        Page = 3,
        Sub = 4,
        Link = 5,
        // Names the other parts use that this list lacked (new values).
        Article = 6,
        Combined = 7,
        Data = 8,
        EndOfGate = 9,
        GatePage = 10,
        Group = 11,
        GroupTable = 12,
        Grouping = 13,
        Header = 14,
        Heading = 15,
        Headings = 16,
        Layout = 17,
        List = 18,
        NodeList = 19,
        Question = 20,
        TableChild = 23,
    }
}
