/*
 * The internal writable side of a keyword definition; its setters return the builder, so a
 * definition can be filled in one chain. The second field type, the other-text enumeration and the
 * branch flag are what CFRecordReader reads to divide record text.
 */
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Keywords
{
	internal interface IKeywordDefinitionBuilder : IKeywordDefinition, IKeywordDictionaryItem, IKeywordDictionaryItemBuilder
	{
		IKeywordDefinitionBuilder SetKeywordID(int keywordID);
		IKeywordDefinitionBuilder SetGroup(IGroupDefinition group);
		IKeywordDefinitionBuilder SetTypeField1(KeywordDataType type);
		IKeywordDefinitionBuilder SetTypeField2(KeywordDataType? type);
		IKeywordDefinitionBuilder SetOtherTextEnum(int? otherEnum);
		IKeywordDefinitionBuilder SetPersistence(KeywordPersistence persistence);
		IKeywordDefinitionBuilder SetIsSubGroupBranch(bool isSubGroupBranch);
		IKeywordDefinitionBuilder SetSubGroup(ISubGroupDefinition subGroup);
		IKeywordDefinitionBuilder SetMaxChars(int? maxChars);
	}
}
