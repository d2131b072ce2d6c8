/*
 * Extends IGroupComparer with equality for sub-group definitions and an Equals that matches a
 * sub-group definition against group data.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Keywords
{
    public interface ISubGroupComparer : IGroupComparer, IEqualityComparer<IGroupDefinition>, IEqualityComparer<IGroupData>, IEqualityComparer<ISubGroupDefinition>
    {
        bool Equals(ISubGroupDefinition x, IGroupData y);
    }
}
