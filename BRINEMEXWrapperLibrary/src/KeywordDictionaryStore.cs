/*
 * Resolves a keyword dictionary for a tax context through a chain of fallbacks. It first tries the
 * store from StoreFactory, then a dictionary file in the current directory, and finally a
 * null-object dictionary. Every context that misses the cache ends up with a stored entry, so the
 * fallbacks run only once per key.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BRINEMEXWrapperLibrary
{
    using BRINEMEX.Factory;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Keywords;
    using BRINEMEX.Keywords.Dictionary;

    /// <summary>
    /// Process-wide cache of keyword dictionaries keyed by tax mode, year and language; the
    /// dictionary is locked while a context is looked up and added.
    /// </summary>
    public class KeywordDictionaryStore
    {
        protected static readonly IDictionary<ITaxContext, IKeywordDictionary> _Dictionaries =
            new Dictionary<ITaxContext, IKeywordDictionary>(new KeywordDictionaryEqualityComparer());

        public static IKeywordDictionary GetDictionary(ITaxContext taxContext)
        {
            // A context that is already a dictionary is returned as is and is never stored.
            var result = taxContext as IKeywordDictionary;
            if (result == null)
            {
                lock (_Dictionaries)
                if (!_Dictionaries.TryGetValue(taxContext, out result))
                {
                    // Any exception from setting the root path or reading the store is swallowed,
                    // and the file fallback below is then tried.
                    try
                    {
                        ConfigValues.Instance.RootPath = Environment.CurrentDirectory;

                        var store = StoreFactory.GetStore(taxContext.TaxMode, (short)taxContext.Year);
                        if (store != null)
                        {
                            result = store.KeywordDictionary[taxContext.Language];
                        }

                    }
                    catch (Exception) { /* NOP */ }

                    if (result == null)
                    {
                        // The file name is built from the tax mode, the year modulo 100 and the
                        // first character of the language name, so a four-digit year contributes
                        // only its last two digits.
                        var file = Path.Combine(Environment.CurrentDirectory, $"d{taxContext.TaxMode.ToString()}w1_{(short)taxContext.Year % 100}.dt{taxContext.Language.ToString()[0]}");
                        if (File.Exists(file))
                        {
                            result = KeywordDictionaryBuilder.LoadDictionary(file);
                        }
                    }
                    if (result == null)
                    {
                        result = KeywordDictionaryNull.GetNullInstance(taxContext);
                    }

                    // Add runs only after a miss under the lock, so it never meets a duplicate
                    // key.
                    _Dictionaries.Add(taxContext, result);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Two contexts are equal when tax mode, year (compared as nullable int) and language all
    /// match, and two nulls are equal. The hash is taken from a TaxContext copy of the argument,
    /// with null hashing to 0. The dictionary overloads cast their arguments and delegate to these
    /// methods.
    /// </summary>
    class KeywordDictionaryEqualityComparer : IEqualityComparer<IKeywordDictionary>, IEqualityComparer<ITaxContext>
    {
        public bool Equals(ITaxContext x, ITaxContext y)
        {
            return x?.TaxMode == y?.TaxMode &&
                (int?)x?.Year == (int?)y?.Year &&
                x?.Language == y?.Language;
        }
        public bool Equals(IKeywordDictionary x, IKeywordDictionary y)
        {
            return Equals((ITaxContext)x, (ITaxContext)y);
        }
        public int GetHashCode(ITaxContext obj)
        {
            return obj==null?0: TaxContext.Copy(obj).GetHashCode();
        }

        public int GetHashCode(IKeywordDictionary obj)
        {
            return GetHashCode((ITaxContext)obj);
        }
    }
}
