using System;
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace Modules.T1.Conversions.FENVALIN.Extensions
{
    public static class IImportContextExtensions
    {
        #region Methods

        /// <summary>
        /// add a named set of parameters to the global values of the import context
        /// </summary>
        /// <param name="context">this</param>
        /// <param name="parameters"> a kvp named/valued set of parameters to be added to the GlobalValues under named keys</param>
        /// <returns></returns>
        public static IImportContext TryAddParameters(this IImportContext context, IEnumerable<KeyValuePair<String, Object>> parameters)
        {
            if (context != null && parameters != null)
            {
                foreach (var setter in parameters)
                {
                    //only add the ones that are missing or null
                    if (!context.GlobalValues.TryGetValue(setter.Key, out var param) || param == null)
                        context.GlobalValues[setter.Key] = setter.Value;
                }
            }
            return context; //allow the nexter on this...
        }

        public static bool TryGetGlobalValue<TValue>(this IImportContext importContext, String key, out TValue value)
        {
            value = default(TValue);
            Object result = null;

            if (importContext != null && 
                importContext.GlobalValues.TryGetValue(key, out result) && 
                result != null)
            {
                // IConvertible values go through Convert.ChangeType, which can throw on a format
                // or range mismatch. Other values are cast directly and throw InvalidCastException
                // if the type differs.
                value = result is IConvertible convertible ? (TValue)Convert.ChangeType(result, typeof(TValue)) :
                                                              (TValue)result;
                return true;
            }
            return false;
        }
        #endregion
    }
}
