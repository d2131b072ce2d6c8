using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines a collection of data entities
    /// </summary>
    public interface IGroupDefinition : IKeywordDictionaryItem
    {
        /// <summary>
        /// Identifies the group definition
        /// </summary>
        int GroupID { get; }

        /// <summary>
        /// Identifies the group definition's type code - used to enforce policies on a group
        /// (e.g. a group type of "-" defines a sub-group)
        /// </summary>
        char GroupType { get; }

        /// <summary>
        /// Identifies the keyword that defines the "start" of a group (if applicable)
        /// </summary>
        IKeywordDefinition GroupHeader { get; }

        /// <summary>
        /// A collection of Keyword definitions contained within the group
        /// </summary>
        IEnumerable<IKeywordDefinition> Keywords { get; }

        /// <summary>
        /// Unlike Keywords, this may also hold nested groups such as sub-groups, each with its own
        /// MaxOccurs.
        /// </summary>
        IEnumerable<IKeywordDictionaryItem> Items { get; }
    }
}
