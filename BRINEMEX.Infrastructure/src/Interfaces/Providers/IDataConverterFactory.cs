using System;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// Main interface of the data conversion library, can be queried to return the most 
    /// suitable data converter instance.
    /// </summary>
    public interface IDataConverterFactory
    {
        /// <summary>
        /// Locates the best fitting data converter to use for the specified source and destination types.
        /// This call will never fail; the resulting converter may be limited and may fail during the
        /// actual convert operation.
        /// </summary>
        IDataConverter GetConverter(Type sourceType, Type destinationType, IConversionContext context);

        /// <summary>
        /// Specialized version that uses the actual types to locate the most appropriate converter to use.
        /// </summary>
        IDataConverter<TSource, TDestination> GetConverter<TSource, TDestination>(IConversionContext context);
    }
}
