/*
 * String-keyed bag passed to converters, read and written through a dynamic indexer and enumerable
 * as pairs.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface IConversionContext : IEnumerable<KeyValuePair<string, object>>
    {
        dynamic this[string key] { get; set; }
    }
}
