using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords
{
	internal interface IGroupDefinitionBuilder : IGroupDefinition, IKeywordDictionaryItem, IKeywordDictionaryItemBuilder
	{
		IGroupDefinitionBuilder SetGroupID(int groupID);
		IGroupDefinitionBuilder SetGroupType(char groupType);

		// Used when loading the dictionary - resolve it after full load
		IGroupDefinitionBuilder SetGroupHeader(IKeywordDefinition groupHeader);
		int GroupHeaderKeywordID { get; set; }
		int GroupHeaderKeywordEnumValue { get; set; }
	}
}
