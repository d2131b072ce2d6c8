using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Since keyword definitions can be readonly, this interface will allow checking
    /// if data items belongs to a particular keyword based on the external version number
    /// or by the keyword definition values.
    /// </summary>
    public interface IKeywordComparer : IEqualityComparer<IKeywordDefinition>, IEqualityComparer<IKeywordData>
    {
        /// <summary>
        /// Matches a definition against stored data without changing read-only definitions.
        /// </summary>
        bool Equals(IKeywordDefinition x, IKeywordData y);
    }
}
