/*
 * Hands the document an NOA file provider has already parsed to the conversion pipeline as an
 * XDocument, without parsing anything itself. The untyped Convert checks the type pair and then
 * passes a matching provider to the typed Convert, which checks once more before reading the
 * document.
 */
namespace Modules.T2.Conversions.NOA.Converters
{
	using System;
	using System.Xml.Linq;
	using BRINEMEX.Infrastructure.Interfaces.Providers;
	using BRINEMEX.IO.Conversions;
	using BRINEMEX.IO.Tools;
	using BRINEMEX.Utilities;

	/// <summary>
	/// Gets the parsed document from a file provider.
	/// </summary>
	public class XmlConverter : IConvertTo<XDocument>, IDataConverter<IFileProviderEx, XDocument>
	{
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			// The answer comes from DataConverterHelper; the context is not used here.
			return DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);
		}

		public bool CanConvertTo(Type destinationType, IConversionContext context)
		{
			return CanConvert(typeof(IFileProviderEx), destinationType, context);
		}

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			object converted = default(object);
			if (CanConvert(sourceType, destinationType, context))
			{
				// A source of another type, or a type pair that is refused, leaves the result
				// null.
				if (source is IFileProviderEx provider)
				{
					converted = Convert(provider, default(XDocument), context);
				}
			}
			return converted;
		}

		public XDocument Convert(IFileProviderEx source, XDocument destination, IConversionContext context)
		{
			if (CanConvertTo(typeof(XDocument), context))
			{
				// Only NOAFileProvider is read; any other provider gives back the destination
				// unchanged, usually null.
				if (source is NOAFileProvider provider)
				{
					destination = provider.Document;
				}
			}
			return destination;
		}
	}
}
