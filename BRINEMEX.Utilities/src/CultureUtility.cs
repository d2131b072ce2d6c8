/*
 * Builds CultureInfo objects for the application's languages. Each one reuses the current thread's
 * number format, with currency and separator adjustments. GetLanguage keeps one cached culture per
 * language behind a reader-writer lock, while FromLanguage builds a fresh culture on every call.
 */
using System.Threading;
using System.Globalization;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Utilities
{
    public static class CultureUtility
    {
        /// <summary>
        /// Returns null for notselected. Otherwise it creates a specific culture named from the
        /// enum value plus "-ca". The number format is copied from the current thread's culture,
        /// not from the new culture, and then gets a "$" currency symbol; the short date pattern is
        /// set to dd/MM/yyyy.
        /// </summary>
        public static CultureInfo FromLanguage(LanguageEnum language)
        {
            CultureInfo info = null;
            if (language != LanguageEnum.notselected)
            {
                NumberFormatInfo nf = Thread.CurrentThread.CurrentCulture.NumberFormat.Clone() as NumberFormatInfo;
                info = CultureInfo.CreateSpecificCulture(language.ToString() + "-ca");

                try
                {
                    // Removes the space between amount and symbol; positive pattern 3 ("n $")
                    // becomes 1 ("n$"), and negative pattern 0 (parentheses) becomes 1 (leading
                    // minus).
                    switch (nf.CurrencyPositivePattern)
                    {
                        case 2: nf.CurrencyPositivePattern = 0; break;
                        case 3: nf.CurrencyPositivePattern = 1; break;
                    }
                    switch (nf.CurrencyNegativePattern)
                    {
                        case 0: nf.CurrencyNegativePattern = 1; break;
                        case 15: nf.CurrencyNegativePattern = 4; break;
                        case 10: nf.CurrencyNegativePattern = 7; break;
                        case 8: nf.CurrencyNegativePattern = 5; break;
                        case 13: nf.CurrencyNegativePattern = 6; break;
                    }
                    // A decimal separator that is a single space becomes '.'. The currency decimal
                    // separator is then set to the number decimal separator. Any group separator
                    // equal to its decimal separator becomes a space, so the two differ.
                    if (nf.CurrencyDecimalSeparator == " ") nf.CurrencyDecimalSeparator = ".";
                    if (nf.NumberDecimalSeparator == " ") nf.NumberDecimalSeparator = ".";
                    if (nf.PercentDecimalSeparator == " ") nf.PercentDecimalSeparator = ".";

                    if (nf.CurrencyDecimalSeparator != nf.NumberDecimalSeparator) nf.CurrencyDecimalSeparator = nf.NumberDecimalSeparator;
                    if (nf.CurrencyDecimalSeparator == nf.CurrencyGroupSeparator) nf.CurrencyGroupSeparator = " ";
                    if (nf.NumberDecimalSeparator == nf.NumberGroupSeparator) nf.NumberGroupSeparator = " ";
                    if (nf.PercentDecimalSeparator == nf.PercentGroupSeparator) nf.PercentGroupSeparator = " ";
                }
                catch
                {
                }
                nf.CurrencySymbol = "$";

                info.NumberFormat = nf;

                info.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
            }
            return info;
        }
        static readonly System.Threading.ReaderWriterLockSlim lockCache = new System.Threading.ReaderWriterLockSlim();
        static readonly Dictionary<LanguageEnum, CultureInfo> cache = new Dictionary<LanguageEnum, CultureInfo>();
        /// <summary>
        /// Each language is built once, and the same instance goes to every later caller, so a
        /// change made to a returned culture is seen by all of them. notselected gives null and is
        /// never cached.
        /// </summary>
        public static CultureInfo GetLanguage(LanguageEnum language)
        {
            CultureInfo info = null;
            if (language != LanguageEnum.notselected)
            {
                lockCache.EnterReadLock();
                try
                {
                    if (cache.ContainsKey(language))
                        info = cache[language];
                }
                finally { lockCache.ExitReadLock(); }

                // Between the read and write locks another thread may add the same language, so
                // the cache is checked again under the write lock.
                if (info == null)
                {
                    lockCache.EnterWriteLock();
                    try
                    {
                        if (!cache.TryGetValue(language, out info))
                        {
                            info = FromLanguage(language);
                            cache.Add(language, info);
                        }
                    }
                    finally { lockCache.ExitWriteLock(); }
                }
            }
            return info;
        }
        /// <summary>
        /// Only Francais gives 'F'; every other value, notselected included, gives 'E'.
        /// </summary>
        public static char GetSingleCharLanguage(LanguageEnum language)
        {
            return language == LanguageEnum.Francais ? 'F' : 'E';
        }
    }
}
