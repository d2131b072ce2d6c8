using System.Collections.Generic;

using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines an instance of a group to be user within a BRINEMEX file
    /// </summary>
    public interface IGroupData : ITaxDataItem
    {
        /// <summary>
        /// Identifies the group being used by the data
        /// </summary>
        int GroupID { get; }

        /// <summary>
        /// Used with SubGroups to specify the active branch for the item. NOTE: This property
        /// is not used with the IEnumerable&lt;IGroupData&gt; elements returned by ITaxDataItem.
        /// </summary>
        int? EnumID { get; }

        /// <summary>
        /// Identifies the keyword marking the begining of the group
        /// </summary>
        IKeywordData GroupHeader { get; }
    }
}
