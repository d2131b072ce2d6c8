/*
 * Converter from an IFileProviderEx to TDestination, with CanConvertTo to test a destination type
 * under a given context.
 */
using System;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface IConvertTo<TDestination> : IDataConverter<IFileProviderEx, TDestination>
    {
        bool CanConvertTo(Type destinationType, IConversionContext context);
    }
}
