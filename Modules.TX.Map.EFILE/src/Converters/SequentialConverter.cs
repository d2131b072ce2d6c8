/*
 * Composes two converters, feeding the start converter's output straight into the end converter
 * with no other processing between them. Both stages are required at construction, and each is
 * called with a default destination. Exceptions from either stage propagate unchanged, so when the
 * first stage fails the second never runs.
 */
using System;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Tools;

namespace Modules.TX.Map.EFILE.Converters
{
	/// <inheritdoc />
	/// <summary>
	/// An implementation of an <see cref="T:BRINEMEX.Infrastructure.Interfaces.Providers.IDataConverter" /> that returns a sequential conversion based on a source type and specified intermediate type and destination type conversions.
	/// </summary>
	public class SequentialConverter<TSource, TInterm, TDestination> : IDataConverter<TSource, TDestination>
	{
		public SequentialConverter(IDataConverter<TSource, TInterm> startConverter, IDataConverter<TInterm, TDestination> endConverter)
		{
			StartConverter = startConverter ?? throw new ArgumentNullException(nameof(startConverter));
			EndConverter = endConverter ?? throw new ArgumentNullException(nameof(endConverter));
		}

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			//Check the constraints
			if (CanConvert(sourceType, destinationType, context) && source is TSource sourceData)
			{
				return Convert(sourceData, default(TDestination), context);
			}

			return null;
		}

		/// <summary>
		/// The destination argument is not forwarded; each stage starts from the default of its own
		/// output type.
		/// </summary>
		public TDestination Convert(TSource source, TDestination destination, IConversionContext context)
		{
			var intermediaryData = ConvertToIntermediateType(source, context);

			destination = ConvertToDestinationType(intermediaryData, context);

			return destination;
		}

		private TInterm ConvertToIntermediateType(TSource source, IConversionContext context)
		{
			TInterm interm = default(TInterm);

			interm = StartConverter.Convert(source, interm, context);

			return interm;
		}

		private TDestination ConvertToDestinationType(TInterm source, IConversionContext context)
		{
			TDestination dest = default(TDestination);

			dest = EndConverter.Convert(source, dest, context);

			return dest;
		}

		/// <summary>
		/// Checks only the outer TSource to TDestination pair declared by this class. Whether the
		/// inner converters accept the data is not known until Convert runs.
		/// </summary>
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			if (this.ImplementsConversion(sourceType, destinationType))
				return true;
			return false;
		}

		private readonly IDataConverter<TSource, TInterm> StartConverter;

		private readonly IDataConverter<TInterm, TDestination> EndConverter;
	}
}
