/*
 * Chains two typed converters so that a TSource becomes a TDestination by way of a TInterm. The
 * untyped Convert checks the type pair and the source type, then the typed Convert runs the start
 * converter on the source and feeds its result to the end converter, with the same context passed
 * to both. Both converters are fixed at construction and are never null afterwards.
 */
namespace Modules.T2.Conversions.NOA.Converters
{
	using System;
	using BRINEMEX.Infrastructure.Interfaces.Providers;
	using BRINEMEX.IO.Conversions;
	using BRINEMEX.IO.Tools;

	public class SequentialConverter<TSource, TInterm, TDestination> : IDataConverter<TSource, TDestination>
	{
		private readonly IDataConverter<TSource, TInterm> StartConverter;

		private readonly IDataConverter<TInterm, TDestination> EndConverter;

		public SequentialConverter(IDataConverter<TSource, TInterm> startConverter, IDataConverter<TInterm, TDestination> endConverter)
		{
			// Null converters are rejected here, so the conversion path never has to check for
			// them.
			StartConverter = startConverter ?? throw new ArgumentNullException(nameof(startConverter));
			EndConverter = endConverter ?? throw new ArgumentNullException(nameof(endConverter));
		}

		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			return DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);
		}

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			object converted = default(object);
			// A source that is not a TSource, including null, gives null instead of an exception.
			if (CanConvert(sourceType, destinationType, context) && source is TSource src)
			{
				converted = Convert(src, default(TDestination), context);
			}
			return converted;
		}

		/// <summary>
		/// The incoming destination is not passed on; each stage starts from default, and only the
		/// converters' return values carry the result.
		/// </summary>
		public TDestination Convert(TSource source, TDestination destination, IConversionContext context)
		{
			var intermediate = ConvertToIntermediateType(source, context);

			destination = ConvertToDestinationType(intermediate, context);

			return destination;
		}

		private TInterm ConvertToIntermediateType(TSource source, IConversionContext context)
		{
			// The start converter receives default(TInterm) as its destination, so its return
			// value, not the argument, is the intermediate result.
			var Intermediate = default(TInterm);

			Intermediate = StartConverter.Convert(source, Intermediate, context);

			return Intermediate;
		}

		private TDestination ConvertToDestinationType(TInterm source, IConversionContext context)
		{
			var destination = default(TDestination);

			destination = EndConverter.Convert(source, destination, context);

			return destination;
		}
	}
}
