using System.Collections.Generic;

using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines a keyword dictionary that contains versions for several different languages.
    /// In cases where the specified language is not available, an alternative language retrieved
    /// from the keyword dictionary will be used instead.
    /// </summary>
    public interface IGlobalKeywordDictionary : IKeywordDictionary, ITaxContext, IEnumerable<KeyValuePair<LanguageEnum, IKeywordDictionary>>
    {
        /// <summary>
        /// The default dictionary that represents all keywords
        /// </summary>
        IKeywordDictionary DefaultDictionary { get; }

        /// <summary>
        /// Identifies the language used to store the default dictionary
        /// </summary>
        LanguageEnum DefaultLanguage { get; }

        /// <summary>
        /// Returns a list of all supported languages
        /// </summary>
        IEnumerable<LanguageEnum> SupportedLanguages { get; }

        /// <summary>
        /// Retrieves the keyword dictionary associated with the specified language
        /// </summary>
        IKeywordDictionary this[LanguageEnum lang] { get; }

        /// <summary>
        /// Retrieves the keyword dictionary associated with the specified language
        /// </summary>
        bool TryGetLocalDictionary(LanguageEnum lang, out IKeywordDictionary localDictionary);

        /// <summary>
        /// Returns the definition for the supplied keyword using the specified language.
        /// </summary>
        IGroupDefinition GetGroup(int groupID, LanguageEnum lang);

        /// <summary>
        /// Returns all available keyword definitions from each supported language associated with group.
        /// </summary>
        IEnumerable<KeyValuePair<LanguageEnum, IGroupDefinition>> GetLocalizedGroupDefinitions(int groupID);

        /// <summary>
        /// Returns the definition for the supplied keyword using the specified language.
        /// </summary>
        IKeywordDefinition GetKeyword(int keywordID, LanguageEnum lang);

        /// <summary>
        /// Returns all available keyword definitions from each supported language associated with keyword.
        /// </summary>
        IEnumerable<KeyValuePair<LanguageEnum, IKeywordDefinition>> GetLocalizedKeywordDefinitions(int keywordID);

        /// <summary>
        /// Returns the definition for the supplied group using the specified language.
        /// </summary>
        IEnumSetDefinition GetEnumSet(int enumSetID, LanguageEnum lang);

        /// <summary>
        /// Returns all available enum set definitions from each supported language associated with group.
        /// </summary>
        IEnumerable<KeyValuePair<LanguageEnum, IEnumSetDefinition>> GetLocalizedEnumSetDefinitions(int enumSetID);

        /// <summary>
        /// Returns the definition for the supplied group using the specified language.
        /// 
        /// The enum set must exist before calling this function, otherwise an exception will
        /// be raised.
        /// </summary>
        IEnumOptionDefinition GetEnumOption(int enumSetID, int enumOption, LanguageEnum lang);

        /// <summary>
        /// Returns all available enum set option definitions from each supported language associated with group.
        /// 
        /// The enum set must exist before calling this function, otherwise an exception will
        /// be raised.
        /// </summary>
        IEnumerable<KeyValuePair<LanguageEnum, IEnumOptionDefinition>> GetLocalizedEnumOptionDefinitions(int enumSetID, int enumOption);
    }
}
