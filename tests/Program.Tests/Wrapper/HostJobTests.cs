/*
 * Runs the wrapper library's entry points end to end on packages that ModuleHost writes into its
 * library folder. The tests cover keyword parsing and raw values, buffer healing that moves
 * oversized slip lists into a CSV, print-queue mapping to e-file XML and JSON, notices of
 * assessment turned into HTML, forms, resources and keywords, and print-queue round trips. Each
 * test instance calls ModuleHost.Ensure and writes the packages it needs. Dispose deletes those
 * packages and the instance's data folder, so no package is left for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.IO;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Calc;
using BRINEMEXWrapperLibrary;
using BRINEMEXWrapperLibrary.Extensions;
using Program.Tests.ConversionModules;
using Program.Tests.Keywords;
using Xunit;

namespace Program.Tests.Wrapper
{
    /// <summary>
    /// Jobs as the host calls 003's facades, on input made here and packages in the plainest
    /// form (ModuleHost). Keyword records need the year's library: its content archive and keyword
    /// dictionaries, in place before anything reads that year's store (the store is kept for the
    /// process), so they are written when the tests load.
    /// </summary>
    [Collection("WinContext")]
    public class HostJobTests : IDisposable
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void InstallLibrary()
        {
            using (var zip = new Ionic.Zip.ZipFile())
            {
                // Each of the eight archive entries holds only an empty ROOT element in UTF-8.
                foreach (var part in new[] { "GLOBALS", "TOC", "STRUCT", "INDEX", "HELP", "SERVICE", "RULESET", "RESOURCES" })
                    zip.AddEntry(part, "<ROOT/>", Encoding.UTF8);
                zip.Save(Path.Combine(ModuleHost.Library, "T2-2022.dt"));
            }
            // Iterating the string "EF" yields its two characters, so two dictionary files are
            // written, one per letter. Each holds keyword 12075 named AMOUNT.
            foreach (var language in "EF")
                DictionaryFile.Write(ModuleHost.Library, "dt2w1_22.dt" + language, new DictionaryFile.Keyword { Id = 12075, Name = "AMOUNT", Type1 = 4 });
        }

        /// <summary>
        /// Each test instance gets its own data folder under the temp path. Nothing here creates
        /// it, which is why Dispose checks that it exists before deleting it.
        /// </summary>
        private readonly string _Data = Path.Combine(Path.GetTempPath(), "HostJobTests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for each test, so Ensure runs before every test.
        /// </summary>
        public HostJobTests() => ModuleHost.Ensure();

        public void Dispose()
        {
            ModuleHost.DeletePackages();
            if (Directory.Exists(_Data)) Directory.Delete(_Data, true);
        }

        private const string Map = ModuleHost.Map;
        /// <summary>
        /// The two payloads differ in root element and namespace. The parse test relies on each
        /// package accepting only its own.
        /// </summary>
        private const string Notice = "<Correspondence xmlns='http://www.cra-arc.gc.ca/xmlns/bn/1-0-0'><Amount>250.00</Amount></Correspondence>";
        private const string AfrT2 = "<CorporationTaxDataItem xmlns='http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0'><Amount>7.50</Amount></CorporationTaxDataItem>";

        /// <summary>
        /// Writes the notice package for the Correspondence root in its bn namespace. Two tests use
        /// it.
        /// </summary>
        private static void NoticePackage()
            => ModuleHost.WriteImportPackage("CorporationTax-2022-NOA.DT", "NOAT2-XF", "Correspondence", "http://www.cra-arc.gc.ca/xmlns/bn/1-0-0");

        [Fact]
        public void TextIsReadIntoKeywordRecords()
        {
            NoticePackage();
            ModuleHost.WriteImportPackage("T2-2023-AFR.DT", "AFRT2-XF", "CorporationTaxDataItem", "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0");

            // The record's id is expected to be 12075, the keyword the module initializer wrote.
            // Its Field1 is the notice's Amount, 250.00.
            var record = BRINEMEXWrapperCS.ParseKeywordsExact("[NOAT2]", Notice, ConversionContextExtensions.Setup(2, 2023)).Single();
            Assert.Equal((12075, "250.00"), (record.ID, record.Field1));
            var context = ConversionContextExtensions.Setup(2, 2023);
            // JSONPATH picks the value GetRawValue returns, here the AFR payload's Amount.
            context["JSONPATH"] = "Amount";
            Assert.Equal("7.50", BRINEMEXWrapperCS.GetRawValue("[AFRT2]", AfrT2, context));

            // Another source's file is not read.
            var e = Assert.Throws<ConversionException>(() => BRINEMEXWrapperCS.ParseKeywordsExact("[NOAT2]", AfrT2, ConversionContextExtensions.Setup(2, 2023)));
            // Handing the AFR payload to the notice source fails with FileNotLoaded rather than
            // any other code.
            Assert.Equal(ConversionErrorCode.FileNotLoaded, e.ErrorCode);
        }

        /// <summary>
        /// Slips beyond the agency's limit go to a CSV (a portable file the module's maps make)
        /// named in the buffer's DownloadInfo.
        /// </summary>
        [Fact]
        public void OversizedBufferLosesItsSlipsToACsv()
        {
            const string Ns = "http://www.cra-arc.gc.ca/xmlns/tdd/2-10-1";
            // The portable-file entry, under id T5008_CSV, names T5008.csv. Its csv template
            // writes one row per Slip with a single column taken from Proceeds.
            var csv = "<S g='354'><Items><S k='16923' id='T5008_CSV'><V id='1' type='vPortableFile'>"
                + "<pf:portable-file xmlns:pf='http://solbenor.ca/conversions/v1/mapping/portable-file' pf:file-name='T5008.csv'>"
                + "<csv:csv xmlns:csv='http://solbenor.ca/conversions/v1/mapping/csv'><m:template m:match='Slip'><csv:row><csv:col><m:value-of>Proceeds</m:value-of></csv:col></csv:row></m:template></csv:csv>"
                + "</pf:portable-file></V></S></Items></S>";
            // AFRT1-XF maps each T5008Slip's Proceeds into a Slip. The schema entry only declares
            // a Data element.
            ModuleHost.WritePackage("T1-2025-AFR.DT", new Dictionary<string, string>
            {
                ["AFRT1-XF"] = $"<IndividualIncomeTaxDataItem xmlns='{Ns}' xmlns:m='{Map}' m:name='AFRT1-XF' m:template-for='XF'><T5008Slip m:template-for='Slip'><Proceeds m:value-for='Proceeds'/></T5008Slip></IndividualIncomeTaxDataItem>",
                ["XF-BRINEMEX"] = $"<Data xmlns:m='{Map}' m:name='XF-BRINEMEX'>{csv}</Data>",
                ["Schemas/Structure_.xsd"] = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='Data'/></xs:schema>",
            });
            // There are 501 slips with Proceeds 1 through 501. The test expects every one of them
            // moved out under a limit of 30000.
            string text = $"<IndividualIncomeTaxDataItem xmlns='{Ns}'><IndividualTaxpayerIdentifier>1</IndividualTaxpayerIdentifier>"
                + string.Concat(Enumerable.Range(1, 501).Select(i => $"<T5008Slip><Proceeds>{i}</Proceeds></T5008Slip>")) + "</IndividualIncomeTaxDataItem>";
            var context = ConversionContextExtensions.Setup(1, 2025);
            // The context's MaxBufferSize and the 30000 passed to PrepareBuffer carry the same
            // limit.
            context["MaxBufferSize"] = 30000;
            context["ClientId"] = "C1";

            // The host forgot where its data goes: the healer stops.
            string unchanged = text;
            // Without data-path, PrepareBuffer throws ArgumentNullException. The ref string must
            // remain the very same instance, so nothing was written back.
            Assert.Throws<ArgumentNullException>(() => BRINEMEXWrapperCS.PrepareBuffer("[AFRT1]", ref unchanged, 30000, context));
            Assert.Same(text, unchanged);

            context["data-path"] = _Data;
            // With data-path set, the call returns true and replaces text through the ref
            // parameter.
            Assert.True(BRINEMEXWrapperCS.PrepareBuffer("[AFRT1]", ref text, 30000, context));

            var healed = XElement.Parse(text);
            // Every T5008Slip element is gone. The single T5008_CSV element's value is the CSV
            // file's full path.
            Assert.Empty(healed.Descendants(XName.Get("T5008Slip", Ns)));
            string file = healed.Descendants(XName.Get("T5008_CSV", Ns)).Single().Value;
            // The file is expected in an afr-prd folder directly under data-path.
            Assert.Equal(Path.Combine(_Data, "afr-prd"), Path.GetDirectoryName(file));
            // Each line holds one slip's Proceeds, in the order the slips had, from 1 to 501.
            Assert.Equal(Enumerable.Range(1, 501).Select(i => i.ToString()), File.ReadAllLines(file));
        }

        /// <summary>
        /// A data path on a network share keeps its leading double backslash in the CSV's path.
        /// </summary>
        [Fact]
        public void SlipCsvOnANetworkShareKeepsItsShare()
        {
            // Both healer rules' GenerateFilePath is reached through Shared.Call with a UNC data
            // path. Each result must still begin with the two leading backslashes.
            var context = new BRINEMEX.IO.Healers.DataHealerContext { ["data-path"] = @"\\server\share", ["ClientId"] = "C1" };
            foreach (var rule in new object[] { new BRINEMEXWrapperLibrary.Healers.TDFT1_RL18Rule(), new BRINEMEXWrapperLibrary.Healers.AFRT1_T5008Rule() })
                Assert.StartsWith(@"\\server\share", Shared.Call(rule, "GenerateFilePath", context).ToString());
        }

        /// <summary>A T3 return's print queue as the host's calc engine hands it over.</summary>
        private static byte[] Queue(decimal income)
        {
            // One T3A page holds field 101 in dollars. ConvertToPrintQueue packs it into bytes for
            // T3.
            var page = new xPage { ID = "T3A", Instance = 1 };
            page.Fields.Add(new xField { ID = 101, Code = CalcValueCode.Dollars, Value = income });
            var data = new xReturnData();
            data.Pages.Add(page);
            return PrintQueuePort.ConvertToPrintQueue(data, TaxTypeEnum.T3);
        }

        [Fact]
        public void PrintQueueIsMappedToEfileXmlAndJson()
        {
            // XRD-XF reads the serialized xReturnData and takes the field's Value as Income. XF-T3
            // writes Income into TotalIncome under a T3Return root.
            ModuleHost.WritePackage("T3-2022-EF.DT", new Dictionary<string, string>
            {
                ["XRD-XF"] = $"<c:xReturnData xmlns:c='http://schemas.datacontract.org/2004/07/BRINEMEX.Portable.Calc' xmlns:m='{Map}' m:name='XRD-XF' m:template-for='XF'>"
                    + "<c:Pages><c:xPage><c:Fields><c:xField><c:Value m:value-for='Income'/></c:xField></c:Fields></c:xPage></c:Pages></c:xReturnData>",
                ["XF-T3"] = $"<T3Return xmlns:m='{Map}' m:name='XF-T3'><TotalIncome><m:value-of>Income</m:value-of></TotalIncome></T3Return>",
            });
            var context = ConversionContextExtensions.Setup(3, 2022);

            // The income 1234 travels from the print queue, through both maps, into TotalIncome.
            Assert.Equal("1234", XElement.Parse(EFILEMapperWrapper.MapPrintQueueToEfileXml("[EFILET3]", Queue(1234), context)).Element("TotalIncome").Value);
            // The JSON variant reports success with true and hands back its text through the out
            // parameter. 56 must reach the TotalIncome property.
            Assert.True(EFILEMapperWrapper.TryMapPrintQueueDataToEfileJson("[EFILET3]", Queue(56), context, out string json));
            Assert.Equal("56", (string)Newtonsoft.Json.Linq.JObject.Parse(json)["TotalIncome"]);
            // No print queue, no e-file.
            Assert.Null(EFILEMapperWrapper.MapPrintQueueToEfileXml("[EFILET3]", null, context));
        }

        [Fact]
        public void NoticeOfAssessmentBecomesHtmlAndKeywords()
        {
            NoticePackage();
            // The notice's stylesheets and art ship in its package (art: blank placeholders).
            using (var zip = Ionic.Zip.ZipFile.Read(Path.Combine(ModuleHost.Library, "CorporationTax-2022-NOA.DT")))
            {
                const string Xsl = "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>";
                // The replace stylesheet copies the notice and appends a City element filled from
                // its City parameter. The transform stylesheet then renders the Amount and the
                // City as two paragraphs.
                zip.AddEntry("Resources/t2-notice-replace.xsl", Xsl + "<xsl:param name='City'/><xsl:template match='/*'><xsl:copy><xsl:copy-of select='node()'/><City><xsl:value-of select='$City'/></City></xsl:copy></xsl:template></xsl:stylesheet>");
                zip.AddEntry("Resources/t2-transform.xsl", Xsl + "<xsl:output method='xml' omit-xml-declaration='yes'/><xsl:template match='/'><html><head><title>NOA</title></head><body><p><xsl:value-of select='//*[local-name()=\"Amount\"]'/></p><p><xsl:value-of select='//*[local-name()=\"City\"]'/></p></body></html></xsl:template></xsl:stylesheet>");
                // Each art entry gets a data: URI with no payload. The css entry gets an empty
                // style element, which is why head must hold exactly one style element.
                foreach (var art in new[] { "wmms-blk.svg", "sig-blk-en.svg", "sig-blk-fr.svg", "favicon.ico", "css" })
                    zip.AddEntry($"Resources/encoded.{art}.txt", art == "css" ? "<style></style>" : "data:,");
                zip.Save();
            }
            var t2 = TaxContext.Create(TaxTypeEnum.T2, 2022, LanguageEnum.English);

            // The account XML supplies the City that the replace stylesheet adds, so the
            // paragraphs read 250.00 first and then that city.
            var html = XElement.Parse(NOA.GenerateNOA(t2, Notice, "<Account><City>Ottawa</City></Account>"));
            Assert.Equal(new[] { "250.00", "Ottawa" }, html.Descendants("p").Select(p => p.Value));
            Assert.Single(html.Element("head").Elements("style"));

            // A notice of another namespace is no corporation's notice.
            Assert.Null(NOA.GenerateNOA(t2, AfrT2, "<Account/>"));
        }

        /// <summary>
        /// The T1 notice goes through the stylesheets 003 embeds for its year: a page with the
        /// filing's accounts, the print-queue form, the css and image, a line's keywords.
        /// </summary>
        [Fact]
        public void T1NoticeBecomesHtmlFormResourcesAndKeywords()
        {
            // No package is written for this T1 year.
            var t1 = TaxContext.Create(TaxTypeEnum.T1, 2019, LanguageEnum.English);
            const string T1Notice = "<Notice><Name>Ann Smith</Name><Line line='15000'>52000.00</Line><Due><Amount>7</Amount></Due></Notice>";

            // The paragraphs are expected to hold the notice's name, the line amount, the due
            // amount and the account text, in that order.
            var html = XElement.Parse(NOA.GenerateNOA(t1, T1Notice, "<Account>1234</Account>"));
            Assert.Equal(new[] { "Ann Smith", "52000.00", "7", "1234" }, html.Descendants("p").Select(p => p.Value));
            var form = PrintQueuePort.ConvertToCalcData(NOA.GenerateNOAForm(t1, T1Notice, "<Account/>"), TaxTypeEnum.T1).Pages.Single();
            // A field without its own value is read from its only child. The line amount 52000.00
            // comes out as 5200000, that is 52000.00 times 100.
            Assert.Equal(new object[] { "Ann Smith", 5200000, 7 }, form.Fields.Select(f => f.Value ?? f.Children.Single().Value));
            // TempPath is saved before SaveResources and put back afterwards, keeping the shared
            // setting as the other tests expect it.
            var temp = ConfigValues.Instance.TempPath;
            Assert.True(NOA.SaveResources(t1, _Data));
            ConfigValues.Instance.TempPath = temp;
            // SaveResources must write css/noa.css and images/blank.png under the folder passed to
            // it.
            Assert.True(File.Exists(Path.Combine(_Data, "css", "noa.css")) && File.Exists(Path.Combine(_Data, "images", "blank.png")));
            Assert.Equal(new[] { (16293, "15000"), (16294, "52000.00") }, NOA.GetKeywords(t1, T1Notice, null).Select(r => (r.ID, r.Field1)));
            // The print queue's amount for the line follows it, even when the queue lists the line twice.
            Assert.Equal(new[] { (16293, "15000"), (16294, "52000.00"), (16295, "53000.00") },
                NOA.MergeNOAKeywordsWithPrintQ(NOA.GetKeywords(t1, T1Notice, null), "15000 53000.00;15000 53000.00").Select(r => (r.ID, r.Field1)));
        }

        [Fact]
        public void PrintQueueBecomesReturnDataAndBack()
        {
            var queue = Queue(1234);

            // GetReturnData unpacks the bytes and GetReturnDataXml serializes the result. The
            // DataContractSerializer then reads it back, so the XML must follow xReturnData's
            // data-contract form.
            var data = PrintQueueHelper.GetReturnData(queue, TaxTypeEnum.T3);
            var xml = PrintQueueHelper.GetReturnDataXml(data);
            var back = (xReturnData)new DataContractSerializer(typeof(xReturnData)).ReadObject(XmlReader.Create(new StringReader(xml)));

            Assert.Equal(1234m, Convert.ToDecimal(back.Pages.Single().Fields.Single().Value));
            // Repacking the deserialized data must give the same bytes as the original queue,
            // compared element by element.
            Assert.Equal(queue, PrintQueuePort.ConvertToPrintQueue(back, TaxTypeEnum.T3));
            // Bytes that are no print queue are refused.
            Assert.ThrowsAny<ArgumentException>(() => PrintQueueHelper.GetReturnData(Encoding.ASCII.GetBytes("hello"), TaxTypeEnum.T3));

            // A table row's text is cut at a control character, as a field's is.
            var table = new xField { ID = 7, Code = CalcValueCode.Table_Start, Instance = 1, Children = new List<xField>() };
            table.Children.Add(new xField { ID = 8, Type = ValType.LongFormType, Value = "row\u0001end" });
            // The table is added to the data that came from the queue, so its single page now
            // holds the income field and the table.
            data.Pages.Single().Fields.Add(table);
            Assert.Contains(">row<", PrintQueueHelper.GetReturnDataXml(data));
        }
    }
}
