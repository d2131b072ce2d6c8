/*
 * Checks three parts of KeywordFactory's plan-data handling. Reading a stored Data element and
 * serializing it back must give the same XML. A non-numeric keyword attribute must be refused. The
 * non-public CopyAltJData must pair each jurisdiction value with the record of its jurisdiction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords;
using BRINEMEX.Portable.Data;
using Xunit;

namespace Program.Tests.Factory
{
    public class KeywordFactoryTests
    {
        [Fact]
        public void PlanDataReadsAndSerializesBack()
        {
            // The sample has a page attribute, a group with an index, nested Items and empty Items
            // elements, so each of them must survive the round trip.
            var stored = XElement.Parse(
                "<Data>" +
                  "<S k=\"101\" page=\"Ident\"><V id=\"1\" type=\"7\">Jane</V><Items /></S>" +
                  "<S g=\"30\" k=\"5\" i=\"2\"><V id=\"1\" type=\"5\">12</V>" +
                    "<Items><S k=\"6\"><V id=\"2\" type=\"3\">10.50</V><Items /></S></Items>" +
                  "</S>" +
                "</Data>");

            var data = KeywordFactory.ReadDataXml(stored);

            // The serialized XML is the failure message, so a mismatch shows what was written.
            Assert.True(XNode.DeepEquals(stored, KeywordFactory.SerializeData(data)), KeywordFactory.SerializeData(data).ToString());
        }

        [Fact]
        public void PlanDataWithANonNumericKeywordIsRefused()
        {
            Assert.Throws<FormatException>(() => KeywordFactory.ReadDataXml(XElement.Parse("<Data><S k=\"x\" /></Data>")));
        }

        [Fact]
        public void EachJurisdictionValueTakesTheRecordOfItsJurisdiction()
        {
            var values = new IValueItem[]
            {
                StructureFactory.AnyValueParam(ValType.String, (byte)TaxJurisdiction.ON, InputType.Text, true, true, null, null),
                StructureFactory.AnyValueParam(ValType.String, (byte)TaxJurisdiction.QC, InputType.Text, true, true, null, null),
            };
            // The records are in the reverse order of the values, so a result that just followed
            // record order would fail.
            var records = new IAltJData[]
            {
                new TaxDataBuilder.J { Jurisdiction = TaxJurisdiction.QC, Value = "QC1" },
                new TaxDataBuilder.J { Jurisdiction = TaxJurisdiction.ON, Value = "ON1" },
            };

            // CopyAltJData is non-public and static, so it is invoked by reflection with a null
            // target.
            var copied = (IEnumerable<xVal>)typeof(KeywordFactory).GetMethod("CopyAltJData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { values, records });

            Assert.Equal(new[] { ((byte)TaxJurisdiction.ON, "ON1"), ((byte)TaxJurisdiction.QC, "QC1") }, copied.Select(v => (v.ID, v.Value)));
        }
    }
}
