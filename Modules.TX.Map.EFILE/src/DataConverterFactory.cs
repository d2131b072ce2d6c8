/*
 * Resolves a converter by asking each held converter, in constructor order, whether it can handle
 * the requested source and destination types, and returns the first that accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace Modules.TX.Map.EFILE
{
    public class DataConverterFactory : IDataConverterFactory {
        private readonly IDataConverter[] _Converters;

        public DataConverterFactory( params IDataConverter[] converters ) {
            // A null array becomes empty, so lookups then return null instead of throwing.
            _Converters = converters ?? new IDataConverter[ 0 ];
        }

        public DataConverterFactory( IEnumerable<IDataConverter> converters )
            : this( converters != null ? converters.ToArray() : null ) { }

        /// <summary>
        /// Order matters: when two converters accept the same types, the earlier one always wins.
        /// Returns null when none accepts.
        /// </summary>
        public IDataConverter GetConverter( Type sourceType, Type destinationType, IConversionContext context ) {
            for( var i = 0; i < _Converters.Length; i++ ) {
                if( _Converters[ i ].CanConvert( sourceType, destinationType, context ) )
                    return _Converters[ i ];
            }
            return null;
        }

        public IDataConverter<TSource, TDestination> GetConverter<TSource, TDestination>( IConversionContext context ) {
            for( var i = 0; i < _Converters.Length; i++ ) {
                // A converter is returned only if it both implements the typed interface and its
                // CanConvert accepts, so an untyped match is skipped here.
                if( _Converters[ i ] is IDataConverter<TSource, TDestination> typed && typed.CanConvert( typeof( TSource ), typeof( TDestination ), context ) )
                    return typed;
            }
            return null;
        }
    }
}
