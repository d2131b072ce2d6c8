using System;
using System.Collections.Generic;
using System.IO;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Configuration;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Keywords.Dictionary;
using BRINEMEX.Factory;
using BRINEMEX.Utilities;

namespace Modules.T2.Conversions.AFR.Helpers
{
    /// <summary>
    /// Process-wide cache with one dictionary per tax mode, year and language; the dictionary is
    /// locked while a context is looked up and added.
    /// </summary>
    internal static class KeywordDictionaryStore
    {
        private static readonly IDictionary<ITaxContext, IKeywordDictionary> _Dictionaries =
            new Dictionary<ITaxContext, IKeywordDictionary>(new KeywordDictionaryEqualityComparer());

        public static IKeywordDictionary GetDictionary(ITaxContext taxContext)
        {
            IKeywordDictionary dictionary = taxContext as IKeywordDictionary; // if we have a dictionary already, return it
            // A context that is itself a dictionary is returned without being cached.
            if (dictionary == null)
            lock (_Dictionaries)
            if (!_Dictionaries.TryGetValue(taxContext, out dictionary))  // if dictionary is in the store return it
            {
                var language = GetLanguage(taxContext);
                try
                {
                    var store = StoreFactory.GetStore(taxContext.TaxMode, (short)taxContext.Year);
                    if (store != null)
                        dictionary = store.KeywordDictionary[language];
                }
                catch (Exception)
                {
                }

                if (dictionary == null)  // maintain old functionality when dictionary was loaded from dt file
                {
                    // get the dictionary via file; mimics the dictionary cache's get method
                    var extension = ((short)taxContext.Year) % 100;
                    char languageChar = CultureUtility.GetSingleCharLanguage(language);
                    string path = Path.Combine(ConfigValues.Instance.RootPath, $"d{taxContext.TaxMode}w1_{extension}.dt{languageChar}");
                    if (System.IO.File.Exists(path))
                    {
                        dictionary = KeywordDictionaryBuilder.LoadDictionary(path);
                    }
                    else
                    {
                        // Falls back to the previous year's file when this year's is missing.
                        path = Path.Combine(ConfigValues.Instance.RootPath, $"d{taxContext.TaxMode}w1_{extension - 1}.dt{languageChar}");
                        if (System.IO.File.Exists(path))
                            dictionary = KeywordDictionaryBuilder.LoadDictionary(path);
                    }
                }

                if (dictionary == null)
                {
                    // don't re-load the file; writing a null instance to the dictionary instead.  writing to file will
                    // cause infinite recursion and/or unexpected behaviour.
                    dictionary = KeywordDictionaryNull.GetNullInstance(taxContext);
                }

                // A failed load is cached too, so later calls never retry it.
                _Dictionaries.Add(taxContext, dictionary);
            }

            return dictionary;
        }

        public static IKeywordDictionary GetDictionary(IImportContext context)
        {
            // Import lookups always use English.
            var taxContext = TaxContext.Create(context.TaxType, context.TaxYear, LanguageEnum.English);
            return GetDictionary(taxContext);
        }

        private static LanguageEnum GetLanguage(ITaxContext context)
        {
            var language = context?.Language ?? LanguageEnum.English;
            // Neutral or null language is treated as English.
            return language != LanguageEnum.Neutral ? language : LanguageEnum.English;
        }
    }
}
