/*
 * Article with an id, metadata entries and a root section, which can be serialized to a string.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Library
{
    public interface IArticle
    {
        string ID { get; }
        IEnumerable<IMeta> MetaData { get; }
        IArticleSection Content { get; }
        string Serialize();
    }
}
