/*
 * One keyword record: its ID, two field texts, other text and note.
 */
namespace BRINEMEX.Keywords.Binary
{
	public interface IBinaryRecord
	{
		int ID { get; }
		string Field1 { get; }
		string Field2 { get; }
		string OtherText { get; }
		string Note { get; }
	}
}
