/*
 * Copies a healer context's key/value pairs into a fresh ConversionContext, which can in turn
 * become an import context, and reads single values with type conversion. A null context yields
 * null or false throughout.
 */
using System;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using ConversionContext = BRINEMEX.IO.Conversions.ConversionContext;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class IDataHealerContextExtensions
    {
        public static IImportContext ToImportContext(this IDataHealerContext context)
        {
            IImportContext result = null;
            if(context != null)
            {
                var conversionContext = context.ToConversionContext();
                result = ConversionContext.ConvertToImportContext(conversionContext);
            }
            return result;
        }

        public static IConversionContext ToConversionContext(this IDataHealerContext context)
        {
            IConversionContext resultContext = null;
            if (context != null)
            {
                resultContext = new ConversionContext();
                // Entries are copied as they are, in enumeration order, onto a context that starts
                // empty.
                foreach(var kvp in context)
                {
                    resultContext[kvp.Key] = kvp.Value;
                }
            }
            return resultContext;
        }

        public static bool TryGetValue<TValue>(this IDataHealerContext context, String key, out TValue result)
        {
            result = default(TValue);
            if (context != null && !string.IsNullOrEmpty(key))
            {
                var contextValue = context[key];
                if (contextValue != null)
                {
                    try
                    {
                        // Unlike the ConversionContext version, values are converted. A stored
                        // string "2019" read as int gives 2019 and true, while "abc" makes
                        // ChangeType throw and the method return false.
                        result = (TValue)Convert.ChangeType(contextValue, typeof(TValue));
                        return true;
                    }
                    catch (Exception) { }
                }
            }
            return false;
        }
    }
}
