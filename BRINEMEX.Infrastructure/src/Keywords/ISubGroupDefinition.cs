/*
 * Group definition plus a BranchKeyword definition, the counterpart of
 * ISubGroupData.BranchKeyword.
 */
namespace BRINEMEX.Infrastructure.Keywords
{
    public interface ISubGroupDefinition : IGroupDefinition, IKeywordDictionaryItem
    {
        IKeywordDefinition BranchKeyword { get; }
    }
}
