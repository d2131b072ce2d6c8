/*
 * A fluent builder for one IBinaryRecord, with fields addressed by byte number and given as values
 * or delegates, and finished by Build.
 */
using System;

namespace BRINEMEX.Keywords.Binary
{
	public interface IBinaryRecordBuilder
	{
		int ID { get; }
		IBinaryRecordBuilder SetID(int id);
		IBinaryRecordBuilder SetField(byte id, object data);
		IBinaryRecordBuilder SetField(byte id, Func<object> getData);
		IBinaryRecordBuilder SetOther(string other);
		IBinaryRecordBuilder SetOther(Func<string> getOther);
		IBinaryRecordBuilder SetNote(string note);
		IBinaryRecordBuilder SetNote(Func<string> getNote);
		IBinaryRecord Build();
	}
}
