/*
 * Combines several single-language keyword dictionaries into one view keyed by language. The
 * constructor keeps only dictionaries of the first tax mode and first year it meets, indexes them
 * by language, and makes sure the default language has an entry, falling back to a shared empty
 * dictionary. Lookups that take a language try that language, then the default. Lookups without a
 * language, and the group, keyword, section and jurisdiction listings, go to the default
 * dictionary. The GetLocalized methods report one result per loaded language, and a result may be
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Dictionary
{
    public class GlobalKeywordDictionary : IGlobalKeywordDictionary
    {
        public GlobalKeywordDictionary(IEnumerable<IKeywordDictionary> localDictionaries, ITaxContext context)
        {
            if (localDictionaries == null)
                throw new ArgumentNullException();

            // A context without a language defaults to English, so DefaultLanguage is never None
            // after construction.
            this.DefaultLanguage = context.Language == LanguageEnum.None ? LanguageEnum.english : context.Language;

            var allD = localDictionaries.ToArray();
            if (allD.Length > 0)
            {
                // Grouping picks the first tax mode in input order and then that mode's first
                // year. Language-neutral dictionaries are dropped, and two dictionaries with the
                // same language in that set make ToDictionary throw.
                this._AllDictionaries =
                    (allD.GroupBy(x => x.TaxMode).First()
                    .GroupBy(x => x.Year).First())
                    .Where(x => x.Language != LanguageEnum.None)
                    .ToDictionary(x => x.Language);
                // TaxMode and Year are copied from the context, not from the dictionaries kept
                // above; with no input dictionaries they keep their default values.
                this.TaxMode = context.TaxMode;
                this.Year = context.Year;
            }


            // The field initializer's empty map is still in place when no dictionaries were given,
            // so this step always leaves the default language resolvable and DefaultDictionary
            // does not throw.
            if (!this._AllDictionaries.ContainsKey(this.DefaultLanguage))
                this._AllDictionaries.Add(this.DefaultLanguage,KeywordDictionaryNull.GetNullInstance(null));
        }

        /// <summary>
        /// Maps each supported language to its dictionary; the constructor replaces it when
        /// dictionaries are given.
        /// </summary>
        private readonly IDictionary<LanguageEnum, IKeywordDictionary> _AllDictionaries = new Dictionary<LanguageEnum, IKeywordDictionary>();

        public IKeywordDictionary DefaultDictionary
        {
            get { return this._AllDictionaries[this.DefaultLanguage]; }
        }

        public LanguageEnum DefaultLanguage
        {
            get;
            private set;
        }

        public IEnumerable<LanguageEnum> SupportedLanguages
        {
            get { return this._AllDictionaries.Keys; }
        }

        /// <summary>
        /// Throws KeyNotFoundException when neither the language nor the default language is
        /// loaded, or when None is passed.
        /// </summary>
        public IKeywordDictionary this[LanguageEnum lang]
        {
            get 
            {
                IKeywordDictionary result = null;

                if (this.TryGetLocalDictionary(lang, out result) == false)
                    throw new KeyNotFoundException();

                return result;
            }
        }

        /// <summary>
        /// Suppose French is requested, only English is loaded and English is the default. The loop
        /// misses French, finds English, and returns true with the English dictionary.
        /// </summary>
        public bool TryGetLocalDictionary(LanguageEnum lang, out IKeywordDictionary localDictionary)
        {
            localDictionary = null;

            foreach (LanguageEnum l in this.EnumerateLanguages(lang))
            {
                if (_AllDictionaries.TryGetValue(l, out localDictionary))
                    break;
            }

            return localDictionary != null;
        }

        /// <summary>
        /// Yields the requested language, then the default if it differs; None yields nothing, so
        /// lookups for None always fail.
        /// </summary>
        private IEnumerable<LanguageEnum> EnumerateLanguages(LanguageEnum lang)
        {
            if (lang != LanguageEnum.None)
            {
                yield return lang;

                if (lang != this.DefaultLanguage && this.DefaultLanguage != LanguageEnum.None)
                    yield return this.DefaultLanguage;
            }
        }

        /// <summary>
        /// Returns null when no dictionary is found for the language or its fallback.
        /// </summary>
        public IGroupDefinition GetGroup(int groupID, LanguageEnum lang)
        {
            IGroupDefinition result = null;
            IKeywordDictionary d = null;
            if (this.TryGetLocalDictionary(lang, out d))
                result = d.GetGroup(groupID);

            return result;
        }

        /// <summary>
        /// A deferred query, evaluated each time it is enumerated, with one pair per loaded
        /// language, including any default-language placeholder.
        /// </summary>
        public IEnumerable<KeyValuePair<LanguageEnum, IGroupDefinition>> GetLocalizedGroupDefinitions(int groupID)
        {
            return this._AllDictionaries.Select(x => new KeyValuePair<LanguageEnum, IGroupDefinition>(x.Key, x.Value.GetGroup(groupID)));
        }

        public IKeywordDefinition GetKeyword(int keywordID, LanguageEnum lang)
        {
            IKeywordDefinition result = null;
            IKeywordDictionary d = null;
            if (this.TryGetLocalDictionary(lang, out d))
                result = d.GetKeyword(keywordID);

            return result;
        }

        public IEnumerable<KeyValuePair<LanguageEnum, IKeywordDefinition>> GetLocalizedKeywordDefinitions(int keywordID)
        {
            return this._AllDictionaries.Select(x => new KeyValuePair<LanguageEnum, IKeywordDefinition>(x.Key, x.Value.GetKeyword(keywordID)));
        }

        /// <summary>
        /// Unlike GetGroup and GetKeyword, this indexes the map directly with no fallback to the
        /// default language, so a language that is not loaded throws KeyNotFoundException.
        /// </summary>
        public IEnumSetDefinition GetEnumSet(int enumSetID, LanguageEnum lang)
        {
            return this._AllDictionaries[lang].GetEnumSet(enumSetID);
        }

        public IEnumerable<KeyValuePair<LanguageEnum, IEnumSetDefinition>> GetLocalizedEnumSetDefinitions(int enumSetID)
        {
            return this._AllDictionaries.Select(x => new KeyValuePair<LanguageEnum, IEnumSetDefinition>(x.Key, x.Value.GetEnumSet(enumSetID)));
        }

        public IEnumOptionDefinition GetEnumOption(int enumSetID, int enumOption, LanguageEnum lang)
        {
            IEnumOptionDefinition result = null;

            var set = this.GetEnumSet(enumSetID, lang);
            if (set!=null)
            {
                // Null when no option of the set has the given value.
                result = set.EnumSetOptions.FirstOrDefault(x => x.Value == enumOption);
            }
            return result;
        }

        public IEnumerable<KeyValuePair<LanguageEnum, IEnumOptionDefinition>> GetLocalizedEnumOptionDefinitions(int enumSetID, int enumOption)
        {
            // Only loaded languages reach GetEnumOption here, so GetEnumSet finds each one.
            return this._AllDictionaries.Select(x => new KeyValuePair<LanguageEnum, IEnumOptionDefinition>(x.Key, this.GetEnumOption(enumSetID,enumOption,x.Key)));
        }

        public IGroupDefinition GetGroup(int groupID)
        {
            return this.GetGroup(groupID, this.DefaultLanguage);
        }

        public IKeywordDefinition GetKeyword(int keywordID)
        {
            return this.GetKeyword(keywordID, this.DefaultLanguage);
        }

        public IEnumSetDefinition GetEnumSet(int id)
        {
            return this.GetEnumSet(id, this.DefaultLanguage);
        }

        public IEnumerable<IGroupDefinition> Groups
        {
            get { return this.DefaultDictionary.Groups; }
        }

        public IEnumerable<IKeywordDefinition> Keywords
        {
            get { return this.DefaultDictionary.Keywords; }
        }

        public Infrastructure.Enums.TaxJurisdiction GetJurisdiction(int enumValue)
        {
            return this.DefaultDictionary.GetJurisdiction(enumValue);
        }

        public int FromJurisdiction(Infrastructure.Enums.TaxJurisdiction jur)
        {
            return this.DefaultDictionary.FromJurisdiction(jur);
        }

        public IEnumerable<IKeywordDictionarySection> Sections
        {
            get { return this.DefaultDictionary.Sections; }
        }

        public Char[] SuperSubset
        {
            get { return new Char[] { '0' }; }
        }



        public TaxTypeEnum TaxMode
        {
            get;
            private set;
        }

        public TaxYear Year
        {
            get;
            private set;
        }

        /// <summary>
        /// None marks this as a combined dictionary rather than a single-language one.
        /// </summary>
        public LanguageEnum Language
        {
            get { return LanguageEnum.None; }
        }

        public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<LanguageEnum, IKeywordDictionary>> GetEnumerator()
        {
            return this._AllDictionaries.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._AllDictionaries.GetEnumerator();
        }
    }
}
