/*
 * Section of an article with header, footer and content text and nested sections, which can be
 * serialized to a string.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Library
{
    public interface IArticleSection
    {
        string Header { get; }
        IEnumerable<IArticleSection> Sections { get; }
        string Footer { get; }
        string Content { get; }
        string Serialize();
    }
}
