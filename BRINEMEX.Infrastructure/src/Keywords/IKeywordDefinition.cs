using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines a keyword entity and its possible values
    /// </summary>
    public interface IKeywordDefinition : IKeywordDictionaryItem
    {
        /// <summary>
        /// Identifies the keyword definition - needs to be unique for every keyword
        /// within a keyword dictionary
        /// </summary>
        int KeywordID { get; }

        /// <summary>
        /// Identifies the keyword's name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Identifies the group definition that this keyword belongs to
        /// </summary>
        IGroupDefinition Group { get; }

        /// <summary>
        /// Identifies the type of the first field of the keyword
        /// 
        /// Will always not be null
        /// </summary>
        KeywordDataType TypeField1 { get; }

        /// <summary>
        /// Identifies the type of second field of the keyword
        /// </summary>
        KeywordDataType? TypeField2 { get; }

        /// <summary>
        /// Identifies the enum set that the keyword belongs to; only valid when the field 1 of
        /// the keyword is of enum type.
        /// 
        /// Will always not be null for enum keywords.
        /// </summary>
        IEnumSetDefinition EnumSet { get; }

        ///<summary>
        /// Identifies the enum set that the keyword belongs to; (a.k.a. prepopulated pulldown)
        /// Only valid for string typed keywords that must conform to the specific items in the enum.
        /// </summary>
        int? OtherTextEnum { get; }

        /// <summary>
        /// Defines how long this keyword will be available for the client
        /// </summary>
        KeywordPersistence Persistence { get; }

        /// <summary>
        /// Defines whether the keyword defines a group header keyword
        /// </summary>
        bool IsGroupHeader { get; }

        /// <summary>
        /// Defines whether the keyword is inside a sub-group
        /// </summary>
        bool IsSubGroupBranch { get; }

        /// <summary>
        /// If applicable, retrieves the information for the sub-group this
        /// keyword belongs to.
        /// </summary>
        ISubGroupDefinition SubGroup { get; }

        /// <summary>
        /// Defines the maximum allowable number of characters allowed for the
        /// keyword.
        /// </summary>
        int? MaxChars { get; }

        /// <summary>
        /// Defines the help information associated with this keyword
        /// </summary>
        IKeywordHelpDefinition Help { get; }

        /// <summary>
        /// Defines the jurisdictions in which the keyword is valid
        /// </summary>
        int JurMask { get; }

    }
}
