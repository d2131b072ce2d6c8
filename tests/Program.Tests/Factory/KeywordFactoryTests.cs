using System;
using System.Xml.Linq;
using BRINEMEX.Factory;
using Xunit;

namespace Program.Tests.Factory
{
    public class KeywordFactoryTests
    {
        [Fact]
        public void PlanDataReadsAndSerializesBack()
        {
            var stored = XElement.Parse(
                "<Data>" +
                  "<S k=\"101\" page=\"Ident\"><V id=\"1\" type=\"7\">Jane</V><Items /></S>" +
                  "<S g=\"30\" k=\"5\" i=\"2\"><V id=\"1\" type=\"5\">12</V>" +
                    "<Items><S k=\"6\"><V id=\"2\" type=\"3\">10.50</V><Items /></S></Items>" +
                  "</S>" +
                "</Data>");

            var data = KeywordFactory.ReadDataXml(stored);

            Assert.True(XNode.DeepEquals(stored, KeywordFactory.SerializeData(data)), KeywordFactory.SerializeData(data).ToString());
        }

        [Fact]
        public void PlanDataWithANonNumericKeywordIsRefused()
        {
            Assert.Throws<FormatException>(() => KeywordFactory.ReadDataXml(XElement.Parse("<Data><S k=\"x\" /></Data>")));
        }
    }
}
