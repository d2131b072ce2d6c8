/*
 * Runs one conversion through a converter that the factory supplies for the type pair.
 */
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class IDataConverterFactoryExtensions
    {
        public static TDestination ConvertDirectly<TSource, TDestination>(this IDataConverterFactory factory, TSource source, TDestination destination, IConversionContext context)
        {
            // The caller's destination is replaced by default here, so the converter always
            // receives default(TDestination). That default is also returned for a null factory or
            // a missing converter.
            destination = default(TDestination);
            if (factory != null)
            {
                var converter = factory.GetConverter<TSource, TDestination>(context);

                if (converter != null)
                {
                    destination = converter.Convert(source, destination, context);
                }
            }
            return destination;
        }
    }
}
