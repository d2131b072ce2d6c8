namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines a keyword dictionary item that can be repeated in a BRINEMEX file
    /// </summary>
    public interface IKeywordDictionaryItem
    {
        /// <summary>
        /// Defines the maximum number of occurances of a given item - elements with
        /// values of 1 are considered to be singletons in the BRINEMEX file.
        /// </summary>
        int MaxOccurs { get; }

    }
}
