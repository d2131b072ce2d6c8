/*
 * Reads a typed value from a conversion context by key, leaving the default value when the context
 * is null or the key is null or empty.
 */
using System;

using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace Modules.T1.Conversions.FENVALIN.Extensions
{
    public static class IConversionContextExtensions
    {
        #region Methods

        public static bool TryGetValue<TValue>(this IConversionContext context, String key, out TValue result)
        {
            result = default(TValue);

            if (context != null && !String.IsNullOrEmpty(key))
            {
                result = context[key];
            }

            return result != null;
        }

        #endregion
    }
}
