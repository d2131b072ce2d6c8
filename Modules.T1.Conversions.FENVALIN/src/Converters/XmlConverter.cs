/*
 * Wraps the document loaded by a FENVALIN file provider in a new XDocument, reachable through the
 * generic converter interfaces.
 */
using System;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN.Converters
{
	/// <summary>
	/// Produces XML only from a FENVALIN file provider that has a loaded document.
	/// </summary>
	public class XmlConverter : IConvertTo<XDocument>, IDataConverter<IFileProviderEx, XDocument>
	{
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			return DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);
		}

		public bool CanConvertTo(Type destinationType, IConversionContext context)
		{
			return CanConvert(typeof(IFileProviderEx), destinationType, context);
		}

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			object result = null;
			if (CanConvert(sourceType, destinationType, context))
			{
				// Only an IFileProviderEx source with an XDocument destination converts;
				// everything else returns null.
				if (source is IFileProviderEx &&
					TypeHelper.Matches<XDocument>(destinationType))
				{
					result = Convert(source as IFileProviderEx, null, context);
				}
			}
			return result;
		}

		public XDocument Convert(IFileProviderEx source, XDocument destination, IConversionContext context)
		{
			destination = null;
			// Any other IFileProviderEx implementation, or a provider with no loaded document,
			// yields null even though the interface accepts it.
			if (source is FENVALINFileProvider typed && 
				typed.Document != null)
			{
				destination = new XDocument(typed.Document);
			}
			return destination;
		}
	}
}
