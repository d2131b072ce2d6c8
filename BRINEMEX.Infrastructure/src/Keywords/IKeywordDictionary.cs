using System.Collections.Generic;

using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines a collection of keywords for a tax and year combination
    /// </summary>
    public interface IKeywordDictionary : ITaxContext
    {
        /// <summary>
        /// Returns the group definition for the specified group ID
        /// 
        /// If the group is not found in the dictionary, a null is returned.
        /// </summary>
        IGroupDefinition GetGroup(int groupID);

        /// <summary>
        /// Returns the keyword definition for the specified keyword ID
        /// 
        /// If the keyword is not found in the dictionary, a null is returned
        /// </summary>
        IKeywordDefinition GetKeyword(int keywordID);

        /// <summary>
        /// Returns the enum set for the specified ID
        /// 
        /// If the enum set is not found in the dictionary, a null is returned
        /// </summary>
        IEnumSetDefinition GetEnumSet(int id);

        /// <summary>
        /// Retrieves all the group definitions contained within the keyword dictionary
        /// </summary>
        IEnumerable<IGroupDefinition> Groups { get; }

        /// <summary>
        /// Retrieves all the keyword definitions contained within the keyword dictionary
        /// </summary>
        IEnumerable<IKeywordDefinition> Keywords { get; }

        /// <summary>
        /// Identifies the jurisdiction for a specific keyword.
        /// </summary>
        TaxJurisdiction GetJurisdiction(int enumValue);

        /// <summary>
        /// Translates a TaxJurisdiction value to the keyword's enum value
        /// </summary>
        int FromJurisdiction(TaxJurisdiction jur);

        /// <summary>
        /// Gets the unstructured keyword dictionary sections
        /// </summary>
        IEnumerable<IKeywordDictionarySection> Sections { get; }

        /// <summary>
        /// Gets a collections of chars representing the valid subsets supported by the dictionary
        /// </summary>
        char[] SuperSubset { get; }

    }
}
