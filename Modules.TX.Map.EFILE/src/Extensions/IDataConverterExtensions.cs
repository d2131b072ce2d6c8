/*
 * Adds a fluent way to join two converters into a SequentialConverter.
 */
using BRINEMEX.Infrastructure.Interfaces.Providers;
using Modules.TX.Map.EFILE.Converters;

namespace Modules.TX.Map.EFILE.Extensions
{
    public static class IDataConverterExtensions {
        /// <summary>
        /// The generic parameters make the first converter's destination type the second's source
        /// type, so mismatched chains fail to compile.
        /// </summary>
        public static IDataConverter<TSource, TDestinationNext> ThenConvertTo<TSource, TDestination, TDestinationNext>( this IDataConverter<TSource, TDestination> startConverter, IDataConverter<TDestination, TDestinationNext> nextConverter ) {
            return new SequentialConverter<TSource, TDestination, TDestinationNext>( startConverter, nextConverter );
        }
    }
}
