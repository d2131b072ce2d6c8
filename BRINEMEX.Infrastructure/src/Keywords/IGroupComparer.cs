using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Since group definitions can be readonly, this interface will allow checking
    /// if data items belongs to a particular group based on the external version number
    /// or by the group definition values.
    /// </summary>
    public interface IGroupComparer : IEqualityComparer<IGroupDefinition>, IEqualityComparer<IGroupData>
    {
        /// <summary>
        /// Matches a definition against stored data, which lets read-only definitions be compared
        /// with file content.
        /// </summary>
        bool Equals(IGroupDefinition x, IGroupData y);
    }
}
