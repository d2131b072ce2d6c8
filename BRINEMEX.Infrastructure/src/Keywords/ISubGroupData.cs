namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines an instance of a sub-group (conditional group) to be used within a BRINEMEX file
    /// </summary>
    public interface ISubGroupData : IGroupData
    {
        /// <summary>
        /// Identifies the keyword that defines which branch in a sub-group
        /// is valid
        /// 
        /// Will always not be null
        /// </summary>
        IKeywordData BranchKeyword { get; }
    }
}
