using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// Propagates information between the caller and data healing components.
    /// </summary>
    public interface IDataHealerContext : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Rules read and write through this indexer to pass state between each other and to the
        /// caller.
        /// </summary>
        dynamic this[string key] { get; set; }
    }
}
