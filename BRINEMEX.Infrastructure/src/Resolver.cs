/*
 * Looks up string resources through one static provider set by SetProvider, and maps the language
 * enum to en-ca or fr-ca cultures that are created once. Until a provider is set, every Get
 * returns null, which lets KnownException fall back through its keys to the base message.
 */
using System;
using System.Globalization;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure
{
    public static class Resolver
    {
        private static readonly CultureInfo en = CultureInfo.CreateSpecificCulture("en-ca");
        private static readonly CultureInfo fr = CultureInfo.CreateSpecificCulture("fr-ca");

        private static IResourceProvider provider = null;

        public static String Get(String key)
        {
            return (provider == null) ? null : provider.GetStringResource(key, null);
        }

        public static String Get(String key, LanguageEnum lang)
        {
            return (provider == null) ? null : provider.GetStringResource(key, GetLanguage(lang));
        }

        public static void SetProvider(IResourceProvider res)
        {
            provider = res;
        }

        private static CultureInfo GetLanguage(LanguageEnum lang)
        {
            switch (lang)
            {
            case LanguageEnum.en: return en;
            case LanguageEnum.fr: return fr;
            // Any language value other than en or fr throws NotImplementedException.
            default: throw new NotImplementedException();
            }
        }
    }
}
