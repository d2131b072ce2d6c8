/*
 * Tests the SynoTec import rules: Fusion merging a Quebec slip list into a federal one, the
 * Excepts adjustments to single elements, the refusal of slips that cannot be merged or
 * transferred, and the XML that Request_T4, Request_T5 and Request_T3 write for a client. Test
 * data comes from E and C, which fill Element and Client objects directly. The Session test works
 * on a temporary copy of a bundled slip and deletes it in a finally block. The xUnit collection
 * runs these tests one after another, which matters because the request tests set the static
 * Global.PROG_LANGUE.
 */
namespace Program.Tests.SynoTec
{
    using global::SynoTec.Importation;
    using global::SynoTec.Kw;
    using global::SynoTec.Request;
    using global::SynoTec.Utiles;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Xunit;

    /// <summary>
    /// The merging rules of Fusion and Excepts, the lists refused, and the requests sent to DT Max.
    /// </summary>
    [Collection("SynoTec")]
    public class SynoTecRuleTests
    {
        /// <summary>
        /// Builds an Element whose option and enu default to empty strings, so most calls pass only
        /// an id and a value.
        /// </summary>
        private static Element E(string id, string value, string option = "", string enu = "") =>
            new Element() { id = id, value = value, option = option, enu = enu };

        /// <summary>
        /// Builds a Client whose first name is always "A". The params elements become list_info in
        /// the order given, and the assertions on id order depend on that order.
        /// </summary>
        private static Client C(string last, string sin, params Element[] info) =>
            new Client() { lastname = last, firsname = "A", sin = sin, list_info = info.ToList() };

        [Fact]
        public void FusionAddsQuebecValuesAndLeavesClientsWithoutAQuebecSlip()
        {
            // The first federal client has no Quebec counterpart. The second shares its last name
            // and sin with the only Quebec client.
            var fed = new List<Client> { C("Roy", "1", E("15079", "100")), C("Tremblay", "2", E("15079", "100"), E("13913", "10")) };
            var que = new List<Client> { C("Tremblay", "2", E("15079", "110"), E("13913", "10"), E("13920", "5")) };

            // Fusion is constructed with null. T4_RL1 changes the federal list in place, so the
            // assertions read fed and not a return value.
            new Fusion(null).T4_RL1(fed, que);

            Assert.Equal(new[] { "15079" }, fed[0].list_info.Select(e => e.id));
            // Expected trace for the second client: the Quebec 15079 value differs (110 against
            // 100), so it lands as 15079..J1 right after its federal entry. The equal 13913 (10 on
            // both slips) is not doubled. 13920, found only on the Quebec slip, is appended at the
            // end.
            Assert.Equal(new[] { "15079", "15079..J1", "13913", "13920" }, fed[1].list_info.Select(e => e.id));
            Assert.Equal("110", fed[1].list_info[1].value);
        }

        [Fact]
        public void FootnoteAndCaseOExceptions()
        {
            // The federal element carries option 33 and the Quebec one carries option 113, with
            // the same id and enu. After the call the federal option must read 113.
            var fed = new List<Element> { E("12512", "500", "33", "E54") };
            Excepts.Exception_Footnotes_33_113(fed, new List<Element> { E("12512", "550", "113", "E54") });
            Assert.Equal("113", fed[0].option);

            // -- RL-1 box O (RJ) against the T4 boxes 66 + 67
            var c = C("Tremblay", "2", E("15633", "3000"), E("15634", "2000"), E("13913", "1"));
            // The T4 pair sums to 3000 + 2000 = 5000, which equals the Quebec 5000, so the list
            // must stay at three entries.
            Excepts.ExeptionCaseO_OptionRJ(c, E("15633", "5000"));
            Assert.Equal(3, c.list_info.Count);
            // 5500 differs from the 5000 sum, so a 15633..J1 entry is expected right after 15633
            // and before 15634.
            Excepts.ExeptionCaseO_OptionRJ(c, E("15633", "5500"));
            Assert.Equal(new[] { "15633", "15633..J1", "15634", "13913" }, c.list_info.Select(e => e.id));

            // -- box O when the read-only entry is the last of the list
            c = C("Roy", "1", E("13913", "1"), E("15633", "3000"));
            // With no 15634 in this list, the sum is only 3000, which differs from 5000. Because
            // 15633 ends the list, the ..J1 entry is expected to be appended at the end.
            Excepts.ExeptionCaseO_OptionRJ(c, E("15633", "5000"));
            Assert.Equal(new[] { "13913", "15633", "15633..J1" }, c.list_info.Select(e => e.id));
        }

        [Fact]
        public void QuebecSlipOfAnotherEmployerOrSlipsNotForIndividualsAreLeftOut()
        {
            // The temporary file receives edited copies of the bundled slips. The finally block
            // deletes it even when an assertion fails.
            string other = Path.GetTempFileName();
            try
            {
                using (var s = new Session())
                {
                    // The form's tax year is set to 2025 to agree with the 2025 slip files read
                    // below.
                    s.Form.cboTaxYear.SelectedItem = "2025";
                    // The copied RL-1 differs from the bundled one only in its employer name.
                    File.WriteAllText(other, File.ReadAllText(Session.Slip("RL1_2025.xml")).Replace("ACME Construction Inc.", "Autre Inc."));
                    // List with 1 takes the T4 file and the altered RL-1. The expected message,
                    // together with the absence of any ..J1 element on the merged client, shows
                    // that no Quebec value was merged.
                    s.List(1, Session.Slip("T4_2025.xml"), other);
                    Assert.Contains("do not have the same employer name", s.Shown.Last());
                    Assert.DoesNotContain(s.Form.creations.lFusionnee[0].list_info, e => e.id.EndsWith("..J1"));

                    // The copied T5 differs from the bundled one only in its rcpnt_tcd, changed
                    // from 2 to 3.
                    File.WriteAllText(other, File.ReadAllText(Session.Slip("T5_2025.xml")).Replace("<rcpnt_tcd>2<", "<rcpnt_tcd>3<"));
                    // List with 2 pairs the altered T5 with the bundled RL-3. Refusing it must
                    // leave the data grid with no rows.
                    s.List(2, other, Session.Slip("RL3_2025.xml"));
                    Assert.Contains("cannot be used to transfer data to T1", s.Shown.Last());
                    Assert.Equal(0, s.Form.data.Rows.Count);
                }
            }
            finally
            {
                File.Delete(other);
            }
        }

        [Fact]
        public void T4RequestWritesEmployerProvinceExemptionsAndAlternates()
        {
            // PROG_LANGUE is static and shared with other tests, so it is set before each request
            // to keep the output independent of test order.
            Global.PROG_LANGUE = 1;
            var c = C("Roy", "1", E("102", "Roy"), E("15079", "100.00"), E("12469", "QC"), E("14317", "1", "2"),
                E("13913", "10.00"), E("12512", "5", "113", "E54"), E("12512..E113..J1", "6", "113", "E54"));
            c.employername = "ACME";

            // The client id, file name, type and year passed here reappear in the CLIENT and YEAR
            // elements asserted below.
            string r = new Request_T4().Request(c, "1001", "f.xml", "HH", "2025", "1");

            // In the expected output, 15079 carries the employer name after its value. 14317
            // writes its option 2 in place of its value 1. Both entries get insert="true", while
            // 12469 does not.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<ELRINOR_IMPORT_REQUEST>\n<VERSION> 0.01 </VERSION>\n<AUTHENTICATION>FUTURE</AUTHENTICATION>\n"
                + "<PRODUCT>ELRINOR1</PRODUCT>\n<YEAR>2025</YEAR>\n<CLIENT id=\"1001\" file = \"f.xml\" type=\"HH\">\n<KEYWORDS type=\"kwattrib\">\n"
                + "<KW id=\"15079\" insert=\"true\">100.00 ACME</KW>\n<KW id=\"12469\">QC</KW>\n<KW id=\"14317\" insert=\"true\">2</KW>\n", r);
            // Each 12512 entry gets ..E113 taken from its option 113 and added after the base id.
            // The J1 entry already holds ..E113 in its id and keeps that id unchanged, so the
            // option is not added a second time.
            Assert.Contains("<KW id=\"13913\">10.00</KW>\n<KW id=\"12512..E113\">5</KW>\n<KW id=\"12512..E113..J1\">6</KW>\n", r);
            // Element 102 must not be written as a KW at all.
            Assert.DoesNotContain("\"102\"", r);
            Assert.EndsWith("</KEYWORDS>\n</CLIENT>\n</ELRINOR_IMPORT_REQUEST>", r);
            // Parsing throws on malformed XML, so this line fails the test unless the whole
            // request is well formed.
            XDocument.Parse(r);
        }

        [Fact]
        public void T5AndT3RequestsWriteTheSlipTypePayerAndOptions()
        {
            Global.PROG_LANGUE = 1;
            // In the T5 request, 12461 comes from the client's option 3 and 12458 from its
            // employer name. 12462 is written as 50 although its element holds 2, and a 14583
            // entry appears that no element names. 12478 gets ..E1 from its option 1 and
            // insert="true".
            var c = C("Tremblay", "2", E("107", "2"), E("12462", "2"), E("12476", "80.00"), E("12476..J1", "85.00"), E("12478", "10.00", "1"));
            c.employername = "Banque";
            c.option = "3";

            Assert.Contains("<KEYWORDS type=\"kwattrib\">\n<KW id=\"12461\" insert=\"true\">3</KW>\n<KW id=\"12458\">Banque</KW>\n"
                + "<KW id=\"12462\">50</KW>\n<KW id=\"14583\">1</KW>\n<KW id=\"12476\">80.00</KW>\n<KW id=\"12476..J1\">85.00</KW>\n"
                + "<KW id=\"12478..E1\" insert=\"true\">10.00</KW>\n</KEYWORDS>", new Request_T5().Request(c, "1002", "f.xml", "SPS", "2025", "1"));

            // The same client is reused for T3 with option 1, so 12461 must now read 1.
            c.option = "1";
            string t3 = new Request_T3().Request(c, "1002", "f.xml", "SPS", "2025", "1");
            Assert.Contains("<KW id=\"12461\" insert=\"true\">1</KW>\n<KW id=\"12458\">Banque</KW>\n<KW id=\"12476\">80.00</KW>\n", t3);
            // Unlike the T5 request, the T3 request must leave out 12462 entirely.
            Assert.DoesNotContain("12462", t3);
        }
    }
}
