using System;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;
using System.IO;
using BRINEMEX.Keywords.Dictionary;

namespace BRINEMEX.Factory
{
    internal static class KeywordDictionaryFactory
    {
        internal static IKeywordDictionary Load(ITaxContext context)
        {
            var file = Path.Combine(ConfigValues.Instance.RootPath, GetKeywordDictionaryFileName(context));

            // If the keyword dictionary file was not found, it might be from a previous year
            // (except when mode is Personal).
            if (!File.Exists(file) && context.TaxMode != TaxTypeEnum.Personal)
                file = Path.Combine(ConfigValues.Instance.RootPath, 
                    GetKeywordDictionaryFileName(new TaxContext(context.TaxMode, (short)(context.Year-1), context.Language)));
            
            return KeywordDictionaryBuilder.LoadDictionary(file);
        }

        internal static string GetKeywordDictionaryFileName(ITaxContext context)
        {
            StringBuilder sb = new StringBuilder();
            // For example, mode 2, year 2024 and a language starting with F give "dt2w1_24.dtF".
            sb.AppendFormat("dt{0}", (int)context.TaxMode);
            sb.AppendFormat("w1_{0}", context.Year % 100);
            // Undefined language falls back to 'E'; otherwise the first letter of the enum name is
            // used, upper case (the name may be "en" or "English").
            sb.AppendFormat(".dt{0}", context.Language == LanguageEnum.Undefined ? 'E' : Char.ToUpperInvariant(context.Language.ToString()[0]));
            return sb.ToString();
        }

        /// <summary>
        /// Loads one dictionary per defined language in parallel, so the order of the resulting
        /// sequence is not guaranteed.
        /// </summary>
        internal static IGlobalKeywordDictionary LoadAll(ITaxContext taxContext)
        {
            // Distinct: a language with several names is loaded once.
            var list = Enum.GetValues(typeof(LanguageEnum))
                .OfType<LanguageEnum>()
                .Distinct()
                .Where(x => x != LanguageEnum.Undefined)
                .Select(x => TaxContext.Create(taxContext.TaxMode, taxContext.Year, x))
                .AsParallel()
                .Select(x => Load(x));

            return new GlobalKeywordDictionary(list, taxContext);
        }

    }
}
