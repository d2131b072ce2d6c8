namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines an instance of a keyword to be user within a BRINEMEX file
    /// </summary>
    public interface IKeywordData : ITaxDataItem
    {
        /// <summary>
        /// Field1 and Field2 are stored as strings, and their types come from the matching
        /// definition's TypeField1 and TypeField2.
        /// </summary>
        int KeywordID { get; }
        string Field1 { get; }
        string Field2 { get; }
        string OtherText { get; }
    }
}
