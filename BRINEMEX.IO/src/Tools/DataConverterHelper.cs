/*
 * Uses reflection to check whether a converter's runtime type implements IDataConverter<,> for
 * exactly a given source and destination type pair.
 */
using System;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Tools
{
    public static class DataConverterHelper
    {
        #region IDataConverter<Source, Destination> [Methods] ...

        public static bool ImplementsConversion(this IDataConverter converter, Type sourceType, Type destinationType)
        {
            if (converter != null && sourceType != null && destinationType != null)
            {
                var conversionTypes = new[] { sourceType, destinationType };

                // The type arguments must equal the given types in order: IDataConverter<A,B> does
                // not satisfy (B,A), and a base type does not match.
                return converter.GetType().GetInterfaces()
                             .Where(i => i.IsGenericType && i.GetGenericTypeDefinition().Equals(typeof(IDataConverter<,>)))
                             .Any(i => i.GetGenericArguments().SequenceEqual(conversionTypes));
            }

            // Any null argument gives false rather than an exception.
            return false;
        }

        #endregion
    }
}
