/*
 * Creates records and record or group builders, converts a keyword field's value to a string, and
 * reports that field's data type.
 */
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Keywords.Binary
{
	public interface IBinaryRecordFactory
	{
		IBinaryRecordBuilder GetRecordBuilder(int id);
		IBinaryRecord BuildRecord(int id, object field1, object field2 = null, string other = null, string note = null);
		IBinaryRecord BuildAltJRecord(int id, object value);
		IBinaryGroupBuilder StartGroup(int groupID);
		string ConvertToString(int keywordID, byte fieldID, object data);
		KeywordDataType? GetFieldType(int keywordID, byte fieldID);
	}
}
