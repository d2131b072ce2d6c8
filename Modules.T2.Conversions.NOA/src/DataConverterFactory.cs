/*
 * Holds an ordered list of converters and returns the first one that says it can handle the source
 * and destination types. The order of registration therefore decides which converter wins when
 * several match. The generic lookup also requires that converter to implement the typed interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace Modules.T2.Conversions.NOA
{
	public class DataConverterFactory : IDataConverterFactory
	{
		private readonly IDataConverter[] _Converters;

		/// <summary>
		/// A null array becomes an empty one, so lookups return null instead of throwing.
		/// </summary>
		public DataConverterFactory(params IDataConverter[] converters)
			=> _Converters = converters ?? new IDataConverter[0];

		public DataConverterFactory(IEnumerable<IDataConverter> converters) : this(converters?.ToArray()) { }

		public IDataConverter GetConverter(Type sourceType, Type destinationType, IConversionContext context)
		{
			int i;
			for (i = 0; i < _Converters.Length; i++)
			{
				if (_Converters[i].CanConvert(sourceType, destinationType, context))
				{
					break;
				}
			}

			// If the loop ran to the end, i equals the length and no converter matched.
			return i < _Converters.Length ? _Converters[i] : null;
		}

		public IDataConverter<TSource, TDestination> GetConverter<TSource, TDestination>(IConversionContext context)
		{
			int i;
			for (i = 0; i < _Converters.Length; i++)
			{
				if (_Converters[i] is IDataConverter<TSource, TDestination> converter &&
					converter.CanConvert(typeof(TSource), typeof(TDestination), context))
				{
					return converter;
				}
			}

			return null;
		}
	}
}
