/*
 * A forward cursor over records: MoveToNextRecord advances Current, and Peek shows the next
 * record.
 */
using System;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
	public interface IBinaryRecordReader
	{
		IBinaryRecord Current { get; }
		Boolean MoveToNextRecord();
		IBinaryRecord Peek();
		IKeywordDictionary KeywordDictionary { get; }
	}
}
