/*
 * Numbered text section of a keyword dictionary, as listed by IKeywordDictionary.Sections, with
 * two keyword sequences, Keywords and AllKeywords.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Keywords
{
    public interface IKeywordDictionarySection
    {
        int SectionID { get; }

        string Text { get; }

        IEnumerable<IKeywordDefinition> Keywords { get; }

        IEnumerable<IKeywordDefinition> AllKeywords { get; }
    }
}
