namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Language enumeration.  In database, this byte value is mapped to a 2 character ISO 639-1 code
    /// as defined by http://www-01.sil.org/iso639-3/codes.asp
    /// </summary>
    public enum LanguageEnum : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        // Numeric value 0 indicates no language.
        All = none,
        C = none,
        Default = none,
        Neutral = none,
        None = none,
        Undefined = none,
        none = 0,
        Unknown = none,
        _na = none,
        all = none,
        notselected = none,
        system = none,

        // More codes listed after fr: es/it/hi.  Not active / supported yet.
        English = en,
        E = en,
        en = 1,
        EN = en,
        ENG = en,
        English_US = en,
        Original = en,
        Source = en,
        United_States = en,
        english = en,
        /// <summary>
        /// Zero is no language, so a default LanguageEnum holds no language.
        /// </summary>
        fr = 2,
        French = fr,
        Français = fr,
        F = fr,
        FR = fr,
        FRA = fr,
        Francais = fr,
        Translated = fr,
    }
}
