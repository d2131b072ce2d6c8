using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines the contents for keywords with keyword datatypes KeywordDataType.EnumSelection and  KeywordDataType.EnumSelectionTextOptional
    /// </summary>
    public interface IEnumSetDefinition
    {
        /// <summary>
        /// Indentifies the EnumSet. This value corresponds to the main value of the Field1 keyword property for keywords using this EnumSetDefinition
        /// </summary>
        int EnumSetID { get; }

        /// <summary>
        /// Indentifies the EnumOption that identifies if text was supplied. This value corresponds to the main keyword value for keywords using this EnumSetDefinition
        /// </summary>
        int? OtherTextOption { get; }

        /// <summary>
        /// Indentifies the options for this set
        /// </summary>
        IEnumerable<IEnumOptionDefinition> EnumSetOptions { get; }

        /// <summary>
        /// Indentifies the available clarification options for keywords using this enum
        /// </summary>
        IEnumerable<IEnumSubsetDefinition> Subsets { get; }

        /// <summary>
        /// Subsets are keyed by one character, which should match an entry of
        /// IKeywordDictionary.SuperSubset.
        /// </summary>
        IEnumSubsetDefinition GetSubset(char subsetID);

        /// <summary>
        /// Checks the raw string value as stored in the file, not a parsed number.
        /// </summary>
        bool IsValidOption(string value);
    }
}
