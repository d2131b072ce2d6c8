namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Language enumeration.  In database, this byte value is mapped to a 2 character ISO 639-1 code
    /// as defined by http://www-01.sil.org/iso639-3/codes.asp
    /// </summary>
    public enum LanguageEnum : byte
    {
        // Numeric value 0 indicates no language.
        none = 0,

        // More codes listed after fr: es/it/hi.  Not active / supported yet.
        en = 1,
        /// <summary>
        /// Zero is no language, so a default LanguageEnum holds no language.
        /// </summary>
        fr = 2,

        English = en,
        French = fr,
        Français = fr
    }
}
