/*
 * A fluent contract for the records of one sub-group opened by a branch keyword; EndSubGroup
 * returns to the group builder.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Keywords.Binary
{
	public interface IBinarySubGroupBuilder
	{
		IBinarySubGroupBuilder AddKeyword(int keywordID, object field1, object field2 = null, string other = null, string note = null);
		IBinarySubGroupBuilder AddRecords(IEnumerable<IBinaryRecord> records);
		bool HasRecords { get; }
		IBinaryRecordBuilder BranchBuilder { get; }
		/// <summary>
		/// Lets the branch record's fields, other text and note be derived from this sub-group
		/// builder.
		/// </summary>
		IBinarySubGroupBuilder EditBranch(Func<IBinarySubGroupBuilder, object> getField1, Func<IBinarySubGroupBuilder, object> getField2 = null, Func<IBinarySubGroupBuilder, string> getOther = null, Func<IBinarySubGroupBuilder, string> getNote = null);
		IBinarySubGroupBuilder OnThis<T>(T item, Action<IBinarySubGroupBuilder, T> action) where T : class;
		IBinarySubGroupBuilder ForEach<T>(IEnumerable<T> items, Action<IBinarySubGroupBuilder, T> action);
		IBinaryGroupBuilder EndSubGroup();
	}
}
