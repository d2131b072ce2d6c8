using System;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// The basic interface returned by a data conversion factory
    /// </summary>
    public interface IDataConverter
    {
        /// <summary>
        /// Determines if the converter is capable of handling the supplied data types
        /// </summary>
        bool CanConvert(Type sourceType, Type destinationType, IConversionContext context);

        /// <summary>
        /// Attempts to convert the data from the source to the requested destination type
        /// </summary>
        object Convert(Type sourceType, object source, Type destinationType, IConversionContext context);
    }

    /// <summary>
    /// Specialized version of the data converting, with given destination instance,
    /// where the type of the source and detination instances are known.
    /// </summary>
    public interface IDataConverter<TSource, TDestination> : IDataConverter
    {
        /// <summary>
        /// A destination instance is passed in so conversion can fill an existing object, and the
        /// returned object is the one to use afterwards.
        /// </summary>
        TDestination Convert(TSource source, TDestination destination, IConversionContext context);
    }
}
