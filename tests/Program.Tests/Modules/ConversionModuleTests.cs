/*
 * Tests the conversion modules that the host's start-up registers. Each test writes a small
 * mapping package into the program folder through ModuleHost. It then loads text with the file
 * provider registered under a bracketed source name and converts the result with that source's
 * converter factory or partial importer. Finally it reads the value of keyword 12075 out of the
 * structure data. The constructor and Dispose run once per test, so the host is started before any
 * test uses the service locator, and the packages exist only while the test that wrote them runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Calc;
using BRINEMEX.Infrastructure.Enums.Shared;
using CommonServiceLocator;
using Modules.TX.Map.EFILE.Models;
using Xunit;

namespace Program.Tests.ConversionModules
{
    /// <summary>
    /// The modules' rules that 003's facades rest on: text loaded by the file provider registered under the
    /// source name (as ConversionCore.ParseExact does for 003's ParseKeywordsExact; the conversion
    /// core itself keeps the first registrations of the process, which other tests make), then
    /// converted by the module's named converter factory.
    /// </summary>
    public class ConversionModuleTests : IDisposable
    {
        /// <summary>
        /// ModuleHost.Ensure does nothing itself. Calling it forces ModuleHost's static constructor
        /// to run, so the host start-up has completed before the first ServiceLocator call below.
        /// </summary>
        public ConversionModuleTests() => ModuleHost.Ensure();

        /// <summary>
        /// xUnit builds a new instance for every test and disposes it afterwards, so every package
        /// a test wrote is deleted before the next test starts and cannot leak a map into it.
        /// </summary>
        public void Dispose() => ModuleHost.DeletePackages();

        /// <summary>
        /// The down maps built by ModuleHost take this Amount element into the XF form, which is
        /// why every import below expects "100.25" under keyword 12075.
        /// </summary>
        private const string Amount = "<Amount>100.25</Amount>";

        /// <summary>
        /// Each call loads under a new Guid from the UTF-8 bytes of the text. When the provider
        /// does not take the text, the result is null, as the Assert.Null checks below rely on.
        /// </summary>
        private static IFileProviderEx Parse(string source, string text)
            => ServiceLocator.Current.GetInstance<IFileProviderEx>(source).LoadFromStream(Guid.NewGuid(), new MemoryStream(Encoding.UTF8.GetBytes(text)));

        /// <summary>
        /// ToList forces the converted sequence, so an exception raised while converting surfaces
        /// inside Import, where Assert.Throws can catch it, rather than later on enumeration.
        /// </summary>
        private static List<IStructureData> Import(string source, IFileProviderEx provider, TaxTypeEnum type, short year)
        {
            // The same context, holding TaxType and TaxYear, is given to both GetConverter and
            // Convert, so the year chooses the converter as well as the conversion.
            var context = ModuleHost.Context(type, year);
            return ModuleHost.Factory(source).GetConverter<IFileProviderEx, IEnumerable<IStructureData>>(context)
                .Convert(provider, null, context).ToList();
        }

        /// <summary>
        /// Single makes the test fail if the keyword is missing, appears twice, or carries more
        /// than one value.
        /// </summary>
        private static string KeywordValue(IEnumerable<IStructureData> data, int keyword)
            => data.Single(d => IDT.CompareIdentPart(d.GetID, PartKey.Keyword, keyword)).GetValues.Single().Value;

        [Fact]
        public void FenvalinReplyIsReadByTheYearOfItsNamespace()
        {
            // The package's down map has the reply's root name in the 2022 namespace; without this
            // package, the 2022 conversion below has no map to use.
            ModuleHost.WriteImportPackage("T1-2022-FENVALIN.DT", "TDFT1CT-XF", "ObtenirDonneesFiscalesCitoyenGPResponse", Gp(2022));
            // The reply's root may sit in a SOAP envelope, after stray text.
            var provider = Parse("[TDFT1]", $"\uFEFF <?xml version='1.0'?><s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body>{GpReply(2022)}</s:Body></s:Envelope>");

            // The provider takes its TaxYear from the year embedded in the reply's namespace, here
            // 2022.
            Assert.Equal(2022, provider.TaxYear);
            Assert.Equal("100.25", KeywordValue(Import("[TDFT1]", provider, TaxTypeEnum.T1, 2022), 12075));
            // 2019 is below the minimum year set by the host and needs the native translator.
            var old = Parse("[TDFT1]", GpReply(2019));
            // The 2019 reply still loads, because Import receives a provider, but converting it
            // throws.
            Assert.Throws<ConversionException>(() => Import("[TDFT1]", old, TaxTypeEnum.T1, 2019));
            // A year outside the namespace table, or another source's file, is not loaded.
            Assert.Null(Parse("[TDFT1]", GpReply(2016)));
            // An AFR T1 document offered to the TDFT1 provider is rejected with null rather than
            // an exception.
            Assert.Null(Parse("[TDFT1]", AfrT1(2022)));
        }

        [Fact]
        public void FenvalinErrorReplyBecomesItsCodeAndMessage()
        {
            // The reply text has the form "message|code" and is parsed through the wrapper's
            // ParseKeywordsExact with a context built by Setup(1, 2022).
            var records = BRINEMEXWrapperLibrary.BRINEMEXWrapperCS.ParseKeywordsExact("[TDFT1]", "Service indisponible|503",
                BRINEMEXWrapperLibrary.Extensions.ConversionContextExtensions.Setup(1, 2022));

            // Two records are expected: 9925 with Field1 True, and 9995 holding the code and then
            // the message. Trim drops the trailing space when Field2 is empty.
            Assert.Equal(new[] { "9925 True", "9995 503 Service indisponible" }, records.Select(r => $"{r.ID} {r.Field1} {r.Field2}".Trim()));
            // Text without its code is no reply.
            Assert.Null(Parse("[TDFT1]", "Service indisponible"));
        }

        [Fact]
        public void FenvalinPayloadsSideBySideAreEachExpanded()
        {
            // The reader type is reached by name through reflection on the provider's assembly,
            // and the overload taking a Stream and a Func<string, string> is selected.
            var create = typeof(Modules.T1.Conversions.FENVALIN.FENVALINFileProvider).Assembly
                .GetType("Modules.T1.Conversions.FENVALIN.FENVALINXmlReader").GetMethod("CreateFENVALINReader", new[] { typeof(Stream), typeof(Func<string, string>) });
            // There are three wrappers: one empty and two holding escaped XML. The expected result
            // shows that the empty wrapper vanishes and each escaped payload replaces its wrapper,
            // in document order.
            var xml = "<R><XmlDonneesFiscales/><XmlDonneesFiscales>&lt;A&gt;1&lt;/A&gt;</XmlDonneesFiscales><XmlDonneesFiscales>&lt;B&gt;2&lt;/B&gt;</XmlDonneesFiscales></R>";
            // A null string function is passed, and the using block disposes the reader once the
            // loaded XElement is compared.
            using (var reader = (XmlReader)create.Invoke(null, new object[] { new MemoryStream(Encoding.UTF8.GetBytes(xml)), null }))
                Assert.Equal("<R><A>1</A><B>2</B></R>", XElement.Load(reader).ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void AfrT1IsReadByTheYearOfItsNamespace()
        {
            // AfrT1(2022) yields namespace 2-7-0, because 2022 - 2015 = 7, which matches this
            // package's root namespace.
            ModuleHost.WriteImportPackage("T1-2022-AFR.DT", "AFRT1-XF", "IndividualIncomeTaxDataItem", "http://www.cra-arc.gc.ca/xmlns/tdd/2-7-0");
            var provider = Parse("[AFRT1]", AfrT1(2022));

            Assert.Equal(2022, provider.TaxYear);
            Assert.Equal("100.25", KeywordValue(Import("[AFRT1]", provider, TaxTypeEnum.T1, 2022), 12075));
            // 2019 (namespace 2-4-0) is below the host's minimum year.
            Assert.Throws<NotImplementedException>(() => Import("[AFRT1]", Parse("[AFRT1]", AfrT1(2019)), TaxTypeEnum.T1, 2019));
        }

        [Fact]
        public void AfrT2IsImportedAndSearchedByJsonPath()
        {
            // The AFR T2 package for 2023 maps the CorporationTaxDataItem root in the 2-1-0
            // namespace.
            ModuleHost.WriteImportPackage("T2-2023-AFR.DT", "AFRT2-XF", "CorporationTaxDataItem", AfrT2Namespace);
            var provider = Parse("[AFRT2]", $"<CorporationTaxDataItem xmlns='{AfrT2Namespace}'>{Amount}</CorporationTaxDataItem>");
            // T2 goes through the partial importer registered under the same source name, not
            // through the converter factory.
            var importer = ServiceLocator.Current.GetInstance<IPartialImporter>("[AFRT2]");
            var context = ModuleHost.Context(TaxTypeEnum.T2, 2023);

            Assert.Equal(2023, provider.TaxYear);
            // ConvertToImportContext turns the TaxType/TaxYear conversion context into the
            // importer's context.
            Assert.Equal("100.25", KeywordValue(importer.Import(provider, ConversionContext.ConvertToImportContext(context)), 12075));
            // Before 2020 there is no importer; after 2024 the year is refused.
            var old = ConversionContext.ConvertToImportContext(ModuleHost.Context(TaxTypeEnum.T2, 2019));
            // The provider loaded as 2023 is reused; only the context year changes, and the error
            // code tells the two refusals apart.
            Assert.Equal(ConversionErrorCode.ProviderIsNotSupported, Assert.Throws<ConversionException>(() => importer.Import(provider, old)).ErrorCode);
            var late = ConversionContext.ConvertToImportContext(ModuleHost.Context(TaxTypeEnum.T2, 2025));
            Assert.Equal(ConversionErrorCode.WrongData, Assert.Throws<ConversionException>(() => importer.Import(provider, late)).ErrorCode);
        }

        [Fact]
        public void AnXfDocumentIsTakenAsItIsAndAnotherIsRefused()
        {
            // EFILET3's converter turns a string into SimplePrintQueueData under a T3 2023
            // context.
            var context = ModuleHost.Context(TaxTypeEnum.T3, 2023);
            var simplify = ModuleHost.Factory("[EFILET3]").GetConverter<string, SimplePrintQueueData>(context);
            // A document rooted at XF passes through unchanged, so its Amount child can be read
            // from Data.Root.
            Assert.Equal("5", simplify.Convert("<XF><Amount>5</Amount></XF>", null, context).Data.Root.Element("Amount").Value);
            Assert.Throws<NotImplementedException>(() => simplify.Convert("<T3Return/>", null, context));
        }

        /// <summary>
        /// This namespace is shared by the T2 package and the T2 document, so both use the same
        /// root namespace.
        /// </summary>
        private const string AfrT2Namespace = "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0";

        /// <summary>
        /// The namespace embeds the year, which is how the provider learns TaxYear from a reply.
        /// </summary>
        private static string Gp(int year) => $"http://wscitoyens.revenuquebec.ca/{year}/ObtenirDonnFiscalesCitGP";

        private static string GpReply(int year)
            => $"<ObtenirDonneesFiscalesCitoyenGPResponse xmlns='{Gp(year)}'>{Amount}</ObtenirDonneesFiscalesCitoyenGPResponse>";

        /// <summary>
        /// The namespace minor version is year - 2015. For example, 2022 gives 2-7-0, 2019 gives
        /// 2-4-0 and 2016 gives 2-1-0. The empty identifier element precedes Amount.
        /// </summary>
        private static string AfrT1(int year)
            => $"<IndividualIncomeTaxDataItem xmlns='http://www.cra-arc.gc.ca/xmlns/tdd/2-{year - 2015}-0'><IndividualTaxpayerIdentifier/>{Amount}</IndividualIncomeTaxDataItem>";
    }
}
