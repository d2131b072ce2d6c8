/*
 * A write-only MaxOccurs setter shared by keyword and group definition builders.
 */
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords
{
	internal interface IKeywordDictionaryItemBuilder
	{
		int MaxOccurs { set; }
	}
}
