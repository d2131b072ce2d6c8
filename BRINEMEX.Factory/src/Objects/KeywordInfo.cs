/*
 * Collects per-language name, title and manual text, plus free-form string pairs, for one keyword
 * id. Callers fill it with the Add methods, which keep the first non-empty value per key and
 * ignore later ones. They read it back with the Get methods, which fall back to another language
 * when the requested one is missing.
 */
using System.Linq;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Factory.Objects
{
    public class KeywordInfo
    {
        private readonly string id;

        private readonly Dictionary<LanguageEnum, string> name;
        private readonly Dictionary<LanguageEnum, string> title;
        private readonly Dictionary<LanguageEnum, string> manual;
        private readonly Dictionary<string, string> misc;

        public KeywordInfo(string id)
        {
            this.id = id;
            this.name = new Dictionary<LanguageEnum, string>();
            this.title = new Dictionary<LanguageEnum, string>();
            this.manual = new Dictionary<LanguageEnum, string>();
            this.misc = new Dictionary<string, string>();
        }

        public string ID => this.id;

        public string GetName(LanguageEnum lang)
        {
            // When lang has no entry, the first value the dictionary enumerates is returned, or
            // null if no name was ever added; e.g. with a name stored for only one language,
            // asking for any other language yields that name.
            if (!this.name.ContainsKey(lang))
            {
                return (this.name.Count > 0) ? this.name.Values.First() : null;
            }

            return this.name[lang];
        }

        public string GetTitle(LanguageEnum lang)
        {
            // Same fallback as GetName, applied to titles.
            if (!this.title.ContainsKey(lang))
            {
                return (this.title.Count > 0) ? this.title.Values.First() : null;
            }

            return this.title[lang];
        }

        public string GetManual(LanguageEnum lang)
        {
            // Same fallback, applied to manual text.
            if (!this.manual.ContainsKey(lang))
            {
                return (this.manual.Count > 0) ? this.manual.Values.First() : null;
            }

            return this.manual[lang];
        }

        public IEnumerable<KeyValuePair<string, string>> GetMisc()
        {
            // Returns the backing dictionary itself, so the sequence reflects later AddMisc calls.
            return this.misc;
        }

        public void AddName(LanguageEnum lang, string val)
        {
            // Null or empty values are dropped, and an existing entry for lang is never replaced,
            // so the first accepted value wins; without the key check Dictionary.Add would throw
            // on the duplicate.
            if (string.IsNullOrEmpty(val) || this.name.ContainsKey(lang))
            {
                return;
            }

            this.name.Add(lang, val);
        }

        public void AddTitle(LanguageEnum lang, string val)
        {
            if (string.IsNullOrEmpty(val) || this.title.ContainsKey(lang))
            {
                return;
            }

            this.title.Add(lang, val);
        }

        public void AddManual(LanguageEnum lang, string val)
        {
            if (string.IsNullOrEmpty(val) || this.manual.ContainsKey(lang))
            {
                return;
            }

            this.manual.Add(lang, val);
        }

        public void AddMisc(string key, string val)
        {
            // Same first-wins rule keyed by string; a null key makes ContainsKey throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(val) || this.misc.ContainsKey(key))
            {
                return;
            }

            this.misc.Add(key, val);
        }
    }
}
