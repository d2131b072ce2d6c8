/*
 * Reads the tax year and version from a conversion context, preferring typed import or tax
 * contexts and otherwise looking up named values.
 */
using System;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace Modules.T2.Conversions.AFR.Extensions
{
    public static class IConversionContextExtensions
    {
        public static short GetTaxYear(this IConversionContext context)
        {
            // An import context's TaxYear wins over ITaxContext.Year, which is narrowed to short;
            // other contexts fall back to the "TaxYear" entry.
            if (context is IImportContext)
                return ((IImportContext)context).TaxYear;
            else if (context is ITaxContext)
                return (short)((ITaxContext)context).Year;
            else
                return context.GetValue<short>("TaxYear");
        }

        public static string GetVersion(this IConversionContext context)
        {
            return context.GetValue<string>("Version");
        }

        public static T GetValue<T>(this IConversionContext context, string name)
        {
            // A null context gives default(T). Otherwise the stored object is cast to T and must
            // be exactly that type, since a boxed int does not unbox to short.
            return context != null ? (T)context[name] : default(T);
        }
    }
}
