/*
 * Converts an XDocument into a NoticeOfAssessmentHtml for the conversion framework. The untyped
 * Convert checks the requested type pair, casts the source and hands it to the typed Convert,
 * which turns the generic context into an import context and lets
 * NoticeOfAssessmentHtml.GenerateNotice build the notice.
 */
namespace Modules.T2.Conversions.NOA.Converters
{
	using System;
	using System.Xml.Linq;
	using BRINEMEX.Infrastructure.Interfaces.Providers;
	using BRINEMEX.IO.Conversions;
	using BRINEMEX.IO.Tools;
	using BRINEMEX.Utilities;

	public class NoticeOfAssessmentConverter : IDataConverter<XDocument, NoticeOfAssessmentHtml>
	{
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
		{
			return DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);
		}

		public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
		{
			// Stays null when the type pair is not supported or the source is not an XDocument.
			object converted = default(object);
			if (CanConvert(sourceType, destinationType, context))
			{
				if (source is XDocument document)
				{
					converted = Convert(document, default(NoticeOfAssessmentHtml), context);
				}
			}
			return converted;
		}

		public NoticeOfAssessmentHtml Convert(XDocument source, NoticeOfAssessmentHtml destination, IConversionContext context)
		{
			var importContext = ConversionContext.ConvertToImportContext(context);
			// The destination passed in is replaced, not filled, so a caller always gets a newly
			// built notice.
			destination = NoticeOfAssessmentHtml.GenerateNotice(source, importContext);
			return destination;
		}
	}
}
