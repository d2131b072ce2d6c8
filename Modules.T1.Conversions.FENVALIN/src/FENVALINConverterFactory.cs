/*
 * Turns a FENVALIN file provider into structure data, binary records or a portable file, and
 * otherwise hands the request to one of its inner converters. Structure data comes from the
 * partial importer of the injected import factory. Binary records and portable files are built in
 * two steps: import the structure data first, then pass it to an inner converter. The typed
 * Convert overloads route back through the untyped Convert, so the choice of path is made in one
 * place. GetConverter checks this instance before the inner converters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Conversions.Converters;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;
using Modules.T1.Conversions.FENVALIN.Converters;

namespace Modules.T1.Conversions.FENVALIN
{
	/// <summary>
	/// Converts FENVALIN file providers into structure data, binary records or portable files, and hands
	/// conversions it does not implement itself to its inner converters.
	/// </summary>
	public class FENVALINConverterFactory :
		IDataConverterFactory,
		IConvertTo<IEnumerable<IBinaryRecord>>,
		IDataConverter<IFileProviderEx, IEnumerable<IBinaryRecord>>,
		IDataConverter,
		IConvertTo<IEnumerable<IStructureData>>,
		IDataConverter<IFileProviderEx, IEnumerable<IStructureData>>,
		IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>>,
		IConvertTo<PortableFile>,
		IDataConverter<IFileProviderEx, PortableFile>
	{
		/// <summary>
		/// Searched in order by both GetConverter overloads, and only after this instance declines.
		/// The first entry is the same object as _InnerConverter.
		/// </summary>
		private readonly IDataConverter[] _InnerConverters;

		/// <summary>
		///		Initializes a new instance of FENVALINConverterFactory with the specified import factory.
		/// </summary>
		public FENVALINConverterFactory(IPartialImportFactory factory)
		{
			ImportFactory = factory ?? throw new ArgumentNullException(nameof(factory));
			_InnerConverter = new StructureDataConverter();
			_InnerConverters = new IDataConverter[] { _InnerConverter, new PortableFileConverter(), new XmlConverter() };
		}

		private IPartialImportFactory ImportFactory { get; }

		/// <summary>
		/// A typed reference to the first inner converter, so the structure-data-to-binary overload
		/// can call it without a cast or a lookup.
		/// </summary>
		private IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>> _InnerConverter { get; }

		public IDataConverter GetConverter(Type sourceType, Type destinationType, IConversionContext context)
		{
			// The first match wins. If neither this instance nor any inner converter accepts the
			// pair, the result is null.
			if (CanConvert(sourceType, destinationType, context))
				return this;

			foreach (var converter in _InnerConverters)
			{
				if (converter.CanConvert(sourceType, destinationType, context))
					return converter;
			}

			return null;
		}

		public IDataConverter<TSource, TDestination> GetConverter<TSource, TDestination>(IConversionContext context)
		{
			if (CanConvert(typeof(TSource), typeof(TDestination), context))
			{
				// CanConvert can accept a pair without this class implementing that exact generic
				// interface. In that case the search falls through to the inner converters.
				if (this is IDataConverter<TSource, TDestination> self)
					return self;
			}

			foreach (var inner in _InnerConverters)
			{
				// An inner converter must both implement the generic interface and accept the pair
				// through CanConvert.
				if (inner is IDataConverter<TSource, TDestination> converter
					&& converter.CanConvert(typeof(TSource), typeof(TDestination), context))
				{
					return converter;
				}
			}

			return null;
		}

		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
			=> DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);

		/// <summary>
		/// Only IFileProviderEx is tried as the source type.
		/// </summary>
		public bool CanConvertTo(Type destinationType, IConversionContext context)
			=> CanConvert(typeof(IFileProviderEx), destinationType, context);

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			// Stays null when the pair is rejected or when no branch below produces a value.
			object result = null;
			if (CanConvert(sourceType, destinationType, context))
			{
				if (source is IFileProviderEx provider)
				{
					// Binary records take two steps. For example, a provider is imported into
					// structure data, and that data is then converted by _InnerConverter.
					if (TypeHelper.Matches<IEnumerable<IBinaryRecord>>(destinationType))
					{
						var data = Convert(provider, Null.As<IEnumerable<IStructureData>>(), context);
						result = Convert(data, Null.As<IEnumerable<IBinaryRecord>>(), context);
					}
					else if (TypeHelper.Matches<IEnumerable<IStructureData>>(destinationType))
					{
						// If GetImporter returns null, or the import yields null, an empty
						// sequence is returned instead of null.
						var importContext = ConversionContext.ConvertToImportContext(context);
						result = ((IImportFactory<IPartialImporter>)ImportFactory).GetImporter()?.Import(provider, importContext)
							?? Enumerable.Empty<IStructureData>();
					}
					else if (TypeHelper.Matches<PortableFile>(destinationType))
					{
						result = Convert(provider, Null.As<PortableFile>(), context);
					}
					else
					{
						// Reached for any other destination. A null converter
						// from GetConverter is not guarded here.
						var converter = GetConverter(sourceType, destinationType, context);
						// If GetConverter returned this instance, calling Convert on it would
						// recurse into the same dispatch.
						if (converter != this)
							result = converter.Convert(sourceType, source, destinationType, context);
					}
				}
				else if (source is IEnumerable<IStructureData> structureData)
				{
					// From structure data, only binary records are produced; every other
					// destination leaves the result null.
					if (TypeHelper.Matches<IEnumerable<IBinaryRecord>>(destinationType))
						result = Convert(structureData, Null.As<IEnumerable<IBinaryRecord>>(), context);
				}
				else
				{
					var converter = GetConverter(sourceType, destinationType, context);
					if (converter != this)
						result = converter.Convert(sourceType, source, destinationType, context);
				}
			}

			return result;
		}

		public IEnumerable<IStructureData> Convert(IFileProviderEx source, IEnumerable<IStructureData> destination, IConversionContext context)
		{
			// A null result, or a result of another type, becomes an empty sequence, so callers
			// never receive null.
			destination = Convert(typeof(IFileProviderEx), source, typeof(IEnumerable<IStructureData>), context) as IEnumerable<IStructureData>
				?? Enumerable.Empty<IStructureData>();
			return destination;
		}

		public IEnumerable<IBinaryRecord> Convert(IFileProviderEx source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
		{
			destination = Convert(typeof(IFileProviderEx), source, typeof(IEnumerable<IBinaryRecord>), context) as IEnumerable<IBinaryRecord>
				?? Enumerable.Empty<IBinaryRecord>();
			return destination;
		}

		public IEnumerable<IBinaryRecord> Convert(IEnumerable<IStructureData> source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
		{
			// The check passes IStructureData, not the enumerable, as the source type. If the
			// inner converter declines, the caller's destination is returned unchanged, or an
			// empty sequence if it is null.
			if (_InnerConverter.CanConvert(typeof(IStructureData), typeof(IEnumerable<IBinaryRecord>), context))
				destination = _InnerConverter.Convert(source, destination, context);

			return destination ?? Enumerable.Empty<IBinaryRecord>();
		}

		public PortableFile Convert(IFileProviderEx source, PortableFile destination, IConversionContext context)
		{
			// This class does not implement the structure-data-to-PortableFile interface, so the
			// lookup below resolves to an inner converter.
			var data = Convert(source, Null.As<IEnumerable<IStructureData>>(), context);
			destination = GetConverter<IEnumerable<IStructureData>, PortableFile>(context).Convert(data, destination, context);
			return destination;
		}
	}//FENVALINConverterFactory
}
