/*
 * Exposes one object as both a converter factory and a converter that turns a loaded file provider
 * into structure data, binary records or portable files. Every route from a provider first imports
 * it into IStructureData through the importer supplied by the injected IPartialImportFactory.
 * Binary records are then built by a StructureDataConverter held for the instance's lifetime, and
 * portable files by a PortableFileConverter created per call. The typed Convert overloads and the
 * untyped Convert(Type, object, Type, context) call each other. Typed overloads that take a
 * provider go through the untyped method, which dispatches on the runtime source and the requested
 * destination type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Modules.T1.Conversions.FENVALIN.Converters;
using Modules.T1.Conversions.AFR.Tools;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.IO.Conversions.Converters;
using BRINEMEX.IO;

namespace Modules.T1.Conversions.AFR
{
	public class AFRConverterFactory:
			IDataConverterFactory,
			IConvertTo<IEnumerable<IBinaryRecord>>,
			IDataConverter<IFileProviderEx, IEnumerable<IBinaryRecord>>,
			IConvertTo<IEnumerable<IStructureData>>,
			IDataConverter<IFileProviderEx, IEnumerable<IStructureData>>,
			IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>>,
			IConvertTo<PortableFile>,
			IDataConverter<IFileProviderEx, PortableFile>,
			IConvertTo<IEnumerable<PortableFile>>,
			IDataConverter<IFileProviderEx, IEnumerable<PortableFile>>,
			IDataConverter<IEnumerable<IStructureData>, PortableFile>,
			IDataConverter<IEnumerable<IStructureData>, IEnumerable<PortableFile>>
	{
		private IPartialImportFactory ImportFactory { get; }

		/// <summary>
		/// Created once in the constructor and used for every structure-to-binary-record
		/// conversion.
		/// </summary>
		private IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>> _InnerConverter { get; }

		public AFRConverterFactory(IPartialImportFactory factory)
		{
			ImportFactory = factory ?? throw new ArgumentNullException(nameof(factory));

			_InnerConverter = new StructureDataConverter();
		}

		#region IConverterFactory
		/// <summary>
		/// The factory never builds a separate converter: it returns itself when the pair is
		/// supported, and null otherwise.
		/// </summary>
		public IDataConverter GetConverter(Type sourceType, Type destinationType, IConversionContext context)
		{
			if (!CanConvert(sourceType, destinationType, context))
				return null;

			return this;
		}
		/// <summary>
		/// The `as` cast yields null when this class does not implement that exact generic pair,
		/// even if CanConvert were true.
		/// </summary>
		public IDataConverter<TSource,TDestination> GetConverter<TSource, TDestination>(IConversionContext context)
		{
			return this.GetConverter(typeof(TSource), typeof(TDestination), context) as IDataConverter<TSource, TDestination>;
		}

		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			// Support is decided by DataConverterHelper.ImplementsConversion against this
			// instance, so adding or removing an interface in the class declaration changes what
			// the factory reports.
			return DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);
		}

		public bool CanConvertTo(Type destinationType, IConversionContext context)
		{
			return CanConvert(typeof(IFileProviderEx), destinationType, context);
		}

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			object destination = null;

			if (this.CanConvert(sourceType, destinationType, context))
			{
				// Provider sources are dispatched by destination type; each branch either imports
				// directly or calls a typed overload that comes back here for the import step.
				if (source is IFileProviderEx providerEx)
				{
					if (destinationType.Matches<IEnumerable<IBinaryRecord>>())
					{
						// Binary records take two stages: the typed provider overload re-enters
						// this method to import, and the result is then passed to the inner
						// StructureDataConverter.
						var temp = this.Convert(providerEx, Null.As<IEnumerable<IStructureData>>(), context);
						destination = this.Convert(temp, Null.As<IEnumerable<IBinaryRecord>>(), context);
					}
					else if (destinationType.Matches<IEnumerable<IStructureData>>())
					{
						var impContext = ConversionContext.ConvertToImportContext(context);

						// A missing importer or a null import both collapse to an empty sequence,
						// so callers never receive null for this destination.
						destination = ImportFactory.GetImporter()?.Import(providerEx, impContext) ?? Enumerable.Empty<IStructureData>();
					}
					else if (destinationType.Matches<PortableFile>())
					{
						destination = this.Convert(providerEx, Null.As<PortableFile>(), context);
					}
					else if (destinationType.Matches<IEnumerable<PortableFile>>())
					{
						destination = this.Convert(providerEx, Null.As<IEnumerable<PortableFile>>(), context);
					}
				}
				else if (source is IEnumerable<IStructureData> iterStruct)
				{
					if (destinationType.Matches<IEnumerable<IBinaryRecord>>())
					{
						destination = this.Convert(iterStruct, Null.As<IEnumerable<IBinaryRecord>>(), context);
					}
					else if (destinationType.Matches<PortableFile>())
					{
						destination = this.Convert(iterStruct, Null.As<PortableFile>(), context);
					}
					else if (destinationType.Matches<IEnumerable<PortableFile>>())
					{
						destination = this.Convert(iterStruct, Null.As<IEnumerable<PortableFile>>(), context);
					}
				}
				else
				{
					// Only reached when CanConvert succeeded, yet the source is neither a provider
					// nor a structure sequence.
					throw new NotImplementedException();
				}
			}

			// Stays null when CanConvert rejects the pair or no destination branch matched.
			return destination;
		}
		#endregion

		#region IConvertTo<IEnumerable<IStructureData>>
		public IEnumerable<IStructureData> Convert(IFileProviderEx source, IEnumerable<IStructureData> destination, IConversionContext context)
		{
			// This goes through the import branch of the untyped method; a rejected conversion
			// returns null there, and the `as` fallback turns it into an empty sequence.
			destination = this.Convert(typeof(IFileProviderEx),
							source,
							typeof(IEnumerable<IStructureData>),
							context) as IEnumerable<IStructureData> ?? Enumerable.Empty<IStructureData>();

			return destination ?? Enumerable.Empty<IStructureData>();
		}
		#endregion
		#region IConvertTo<IEnumerable<IBinaryRecord>>
		public IEnumerable<IBinaryRecord> Convert(IFileProviderEx source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
		{
			// Cascade conversion types
			destination = this.Convert(typeof(IFileProviderEx),
							source,
							typeof(IEnumerable<IBinaryRecord>),
							context) as IEnumerable<IBinaryRecord> ?? Enumerable.Empty<IBinaryRecord>();
			return destination;
		}

		public IEnumerable<IBinaryRecord> Convert(IEnumerable<IStructureData> source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
		{
			// If the inner converter declines, the destination passed in is returned unchanged,
			// falling back to empty when it was null.
			if (_InnerConverter.CanConvert(typeof(IStructureData), typeof(IEnumerable<IBinaryRecord>), context))
			{
				destination = _InnerConverter.Convert(source, destination, context);
			}

			return destination ?? Enumerable.Empty<IBinaryRecord>();
		}
		#endregion
		#region IConvertTo<PortableFile>
		public PortableFile Convert(IFileProviderEx source, PortableFile destination, IConversionContext context)
		{
			// Import first, then hand the structure to the structure-to-portable-file overload;
			// the destination argument is only passed through to that converter.
			var iter = this.Convert(source, Null.As<IEnumerable<IStructureData>>(), context);
			destination = this.Convert(iter, destination, context);

			return destination;
		}
		#endregion
		#region IConvertTo<IEnumerable<PortableFile>>
		public IEnumerable<PortableFile> Convert(IFileProviderEx source, IEnumerable<PortableFile> destination, IConversionContext context)
		{
			var iter = this.Convert(source, Null.As<IEnumerable<IStructureData>>(), context);
			destination = this.Convert(iter, destination, context);

			return destination ?? Enumerable.Empty<PortableFile>();
		}

		public PortableFile Convert(IEnumerable<IStructureData> source, PortableFile destination, IConversionContext context)
		{
			// The cast selects which of PortableFileConverter's interface implementations runs:
			// single file here, a sequence of files in the next method.
			destination = (new PortableFileConverter() as IDataConverter<IEnumerable<IStructureData>, PortableFile>).Convert(source, destination, context);

			return destination;
		}

		public IEnumerable<PortableFile> Convert(IEnumerable<IStructureData> source, IEnumerable<PortableFile> destination, IConversionContext context)
		{
			destination = (new PortableFileConverter() as IDataConverter<IEnumerable<IStructureData>, IEnumerable<PortableFile>>).Convert(source, destination, context);

			return destination;
		}
		#endregion
	}
}
