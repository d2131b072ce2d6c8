/*
 * A fluent contract for assembling a group's records: a header, keyword and raw records, and
 * sub-groups opened by a branch keyword, finished by Build. Each method returns a builder, so
 * calls chain.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
	public interface IBinaryGroupBuilder
	{
		IBinaryGroupBuilder SetGroupHeader(int keywordID, object field1, object field2 = null, string other = null, string note = null);
		IBinaryRecordBuilder GroupHeaderBuilder { get; }
		IBinaryGroupBuilder AddKeyword(int keywordID, object field1, object field2 = null, string other = null, string note = null);
		/// <summary>
		/// OnThis, OnThese and ForEach pass the builder and caller data to an action without
		/// breaking the chain.
		/// </summary>
		IBinaryGroupBuilder OnThis<T>(T item, Action<IBinaryGroupBuilder, T> action) where T : class;
		IBinaryGroupBuilder OnThese<T>(T[] items, Action<IBinaryGroupBuilder, T[]> action) where T : class;
		IBinaryGroupBuilder ForEach<T>(IEnumerable<T> items, Action<IBinaryGroupBuilder, T> action);
		IBinaryGroupBuilder AddRecord(IBinaryRecord record);
		IBinaryGroupBuilder AddRecords(IEnumerable<IBinaryRecord> records);
		bool HasRecords { get; }
		
		IBinarySubGroupBuilder AddSubGroupBranch(int subGroupID, int keywordID, object field1, object field2 = null, string other = null, string note = null);
		/// <summary>
		/// This overload takes delegates for the branch record's values instead of the values
		/// themselves.
		/// </summary>
		IBinarySubGroupBuilder AddSubGroupBranch(int subGroupID, int keywordID, Func<object> getField1, Func<object> getField2 = null, Func<string> getOther = null, Func<string> getNote = null);
		IEnumerable<IBinaryRecord> Build(bool ifChildren = true);
	}
}
