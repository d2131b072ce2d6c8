/*
 * Converts a loaded file provider into structure data through the module's importer. It converts
 * structure data into binary records through an inner converter. Chaining the two steps takes a
 * provider all the way to binary records. Both steps map the context tax year to its package year.
 * The binary step changes the shared context and puts the original year back afterwards.
 */
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Conversions.Converters;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;

namespace Modules.T2.Conversions.NOA
{
	/// <summary>
	/// No headers conversion
	/// </summary>
	public class NOAKeywordConverter :
		IConvertTo<IEnumerable<IStructureData>>,
		IDataConverter<IFileProviderEx, IEnumerable<IStructureData>>,
		IDataConverter,
		IConvertTo<IEnumerable<IBinaryRecord>>,
		IDataConverter<IFileProviderEx, IEnumerable<IBinaryRecord>>,
		IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>>
	{
		private readonly IPartialImporter _Importer;
		private readonly IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>> _InnerConverter;

		public NOAKeywordConverter(IPartialImportFactory factory,
			IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>> innerConverter = default(IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>>))
		{
			// The importer is fetched once; a null factory, or one that returns no importer,
			// throws ArgumentNullException.
			_Importer = factory?.GetImporter() ?? throw new ArgumentNullException(nameof(factory));
			// If no inner converter is passed, a StructureDataConverter is used.
			_InnerConverter = innerConverter ?? new StructureDataConverter();
		}

		/// <summary>
		/// Support is decided by which of the conversion interfaces this class implements for the
		/// two types.
		/// </summary>
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
			=> DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);

		/// <summary>
		/// For CanConvertTo, the source is always taken to be a file provider.
		/// </summary>
		public bool CanConvertTo(Type destinationType, IConversionContext context)
			=> CanConvert(typeof(IFileProviderEx), destinationType, context);

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			object result = default(object);

			// Dispatch uses the runtime source: providers go to the structure or binary overload
			// by destination, structure data always goes to binary, and any other source gives
			// null.
			if (source is IFileProviderEx provider)
			{
				if (TypeHelper.Matches<IEnumerable<IStructureData>>(destinationType))
				{
					result = Convert(provider, default(IEnumerable<IStructureData>), context);
				}
				else if (TypeHelper.Matches<IEnumerable<IBinaryRecord>>(destinationType))
				{
					result = Convert(provider, default(IEnumerable<IBinaryRecord>), context);
				}
				else
				{
					// A provider source with any other destination throws instead of returning
					// null.
					throw new NotImplementedException();
				}
			}
			else if (source is IEnumerable<IStructureData> sourceStructure)
			{
				result = Convert(sourceStructure, default(IEnumerable<IBinaryRecord>), context);
			}

			return result;
		}

		public IEnumerable<IBinaryRecord> Convert(IFileProviderEx source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
		{
			IEnumerable<IStructureData> structureData = Convert(source, default(IEnumerable<IStructureData>), context);

			destination = Convert(structureData, default(IEnumerable<IBinaryRecord>), context);

			return destination;
		}

		public IEnumerable<IStructureData> Convert(IFileProviderEx source, IEnumerable<IStructureData> destination, IConversionContext context)
		{
			List<IStructureData> list = new List<IStructureData>();

			var importContext = ConversionContext.ConvertToImportContext(context);
			// Sets the package year before importing; NOAImporter.Import applies the same mapping
			// to this context again.
			importContext.TaxYear = Spec.GetPackageYear(importContext.TaxYear);

			// Copying into a list enumerates the importer's sequence now, inside this call.
			list.AddRange(_Importer.Import(source, importContext));

			return list;
		}

		public IEnumerable<IBinaryRecord> Convert(IEnumerable<IStructureData> source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
		{
			List<IBinaryRecord> list = new List<IBinaryRecord>();

			short taxYear = context["TaxYear"];
			// Puts the package year in place for the inner conversion; the finally block restores
			// the caller's year even if conversion throws.
			context["TaxYear"] = Spec.GetPackageYear(taxYear);

			try
			{
				// The list makes the inner result enumerate before the year is restored.
				list.AddRange(_InnerConverter.Convert(source, default(IEnumerable<IBinaryRecord>), context));
				destination = list;
			}
			finally
			{
				context["TaxYear"] = taxYear;
			}

			return list;
		}
	}
}
