using BRINEMEX.Keywords.Binary;

namespace BRINEMEX.IO.Extensions
{
	/// <summary>
	/// Builders of a binary record factory.
	/// </summary>
	public static class IBinaryRecordFactoryExtensions
	{
		/// <summary>
		/// A group builder whose header record (keyword groupHeaderID) starts empty, for the
		/// group's header child to fill; an empty header writes no record.
		/// </summary>
		public static IBinaryGroupBuilder GetGroupBuilder(this IBinaryRecordFactory factory, int groupID, int groupHeaderID)
		{
			return factory.StartGroup(groupID).SetGroupHeader(groupHeaderID, null);
		}
	}
}
