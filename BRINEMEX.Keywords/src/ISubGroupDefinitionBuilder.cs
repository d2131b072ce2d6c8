using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords
{
	/// <summary>
	/// Does not extend IKeywordDictionaryItemBuilder, so unlike group and keyword builders it has
	/// no MaxOccurs setter.
	/// </summary>
	internal interface ISubGroupDefinitionBuilder : ISubGroupDefinition, IGroupDefinition, IKeywordDictionaryItem
	{
		ISubGroupDefinitionBuilder SetGroupID(int groupID);
		ISubGroupDefinitionBuilder SetGroupType(char groupType);
		/// <summary>
		/// The KeywordID of the branch keyword.
		/// A sub-group has to have a branch keyword, and this identifies which keyword the subgroup
		/// will be defined by.
		/// </summary>
		int BranchKeywordID { get; set; }
		int BranchKeywordEnumValue { get; set; }
	}
}
