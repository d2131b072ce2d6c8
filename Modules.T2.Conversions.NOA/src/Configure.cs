using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.IO;
using Modules.T2.Conversions.NOA.Converters;

namespace Modules.T2.Conversions.NOA
{
	public static class Configure
	{
		public const string Name = "[NOAT2]";

		public static void Container(BRINEMEX.Infrastructure.Configuration.RegisterInstanceDelegate registerInstance)
		{
			// The same factory instance feeds both the partial importer registration and the
			// keyword converter, so both share one importer.
			var fileImporterFactory = new NOAImportFactory(Name);
			ConversionCore.RegisterFactory<BRINEMEX.Infrastructure.Interfaces.Providers.IPartialImporter>(registerInstance, fileImporterFactory);

			// Setup data converter with static names
			registerInstance(typeof(BRINEMEX.Infrastructure.Interfaces.Providers.IDataConverterFactory), Name,
				new DataConverterFactory(

					new SequentialConverter<BRINEMEX.Infrastructure.Interfaces.Providers.IFileProviderEx, System.Xml.Linq.XDocument, NoticeOfAssessmentHtml>(
						new XmlConverter(), new NoticeOfAssessmentConverter()),

					new NOAKeywordConverter(fileImporterFactory)
				));
		}

		/// <summary>
		/// For year 2019 this yields "CorporationTax-2019-NOA.DT": the member's name, as T2 is
		/// another name of the same value.
		/// </summary>
		internal static string GetPackageName(short year)
			=> string.Format("{0}-{1}-NOA.DT", nameof(TaxTypeEnum.CorporationTax), year);
	}
}
