/*
 * Compiles small mappings with MappingCore's default compiler, runs them through MappingProgram,
 * and checks the XML produced. A mapping is found again by its map:name, so a compiler that has
 * compiled both "down" and "up" can chain them as steps. A mapping the schemas refuse raises
 * MappingException at Compile. DecimalFormatElem's parsing and PortableFile's byte round trip are
 * checked on their own.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BRINEMEX.IO;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Mapping.DSL;
using BRINEMEX.IO.Tools;
using Xunit;

namespace Program.Tests.IO
{
    /// <summary>
    /// The mapping language as the conversion modules use it: mappings compiled by the default
    /// compiler (checked against the embedded schemas), then run by a MappingProgram.
    /// </summary>
    public class MappingTests
    {
        /// <summary>
        /// The map prefix declaration spliced into each mapping's root element.
        /// </summary>
        const string Map = "xmlns:map='http://conversions.example/v1/mapping'";

        // Data-driven: each Client of the input becomes a Person.
        static readonly XElement Down = XElement.Parse(
            $"<Clients {Map} map:name='down' map:template-for='People'>" +
            "<Client map:template-for='Person'><First map:value-for='GivenName'/><Last map:value-for='FamilyName'/></Client>" +
            "</Clients>");

        // Template-driven: the template with the values read from the input.
        static readonly XElement Up = XElement.Parse(
            $"<Clients {Map} map:name='up'><Client>" +
            "<First><map:value-of>Person/GivenName</map:value-of></First><Last><map:value-of>Person/FamilyName</map:value-of></Last>" +
            "</Client></Clients>");

        /// <summary>
        /// Input for the round trip: after down and then up, the result must equal this element
        /// exactly.
        /// </summary>
        static readonly XElement Data = XElement.Parse("<Clients><Client><First>Ann</First><Last>Lee</Last></Client></Clients>");

        [Fact]
        public void MappingRunsDownAndBackUp()
        {
            var compiler = MappingCore.NewDefaultMappingCompiler();
            compiler.Compile(Down);
            compiler.Compile(Up);

            // Down alone turns the one Client into one Person, mapping First to GivenName and Last
            // to FamilyName.
            var down = MappingProgram.StartFrom(compiler).AddDownStep("down").Transform(Data);
            Assert.Equal("<People><Person><GivenName>Ann</GivenName><FamilyName>Lee</FamilyName></Person></People>",
                down.ToString(SaveOptions.DisableFormatting));

            // Up reads Person/GivenName and Person/FamilyName from down's output and rebuilds the
            // original Clients document.
            var back = MappingProgram.StartFrom(compiler).AddDownStep("down").AddUpStep("up").Transform(Data);
            Assert.True(XNode.DeepEquals(Data, back), back.ToString());
        }

        [Fact]
        public void AttributeIsTestedAndReadByValueOf()
        {
            // map:if keeps Id only when Person has an id attribute; value-of then reads that
            // attribute, which is 7 in the input.
            var ids = XElement.Parse(
                $"<Clients {Map} map:name='ids'><Client><map:if map:test='Person/@id'><Id><map:value-of>Person/@id</map:value-of></Id></map:if></Client></Clients>");
            var compiler = MappingCore.NewDefaultMappingCompiler();
            compiler.Compile(ids);

            var result = MappingProgram.StartFrom(compiler).AddUpStep("ids").Transform(XElement.Parse("<People><Person id='7'/></People>"));

            Assert.Equal("<Clients><Client><Id>7</Id></Client></Clients>", result.ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void MappingTheSchemaRefusesIsNotCompiled()
        {
            // Diagnostic.xsd: a diag needs its descriptor ID.
            var bad = XElement.Parse($"<Clients {Map} xmlns:d='http://conversions.example/v1/mapping/diagnostics' map:name='bad'><d:diag/></Clients>");

            // The d:diag element lacks its ID, so Compile throws and the message names the missing
            // ID.
            var e = Assert.Throws<MappingException>(() => MappingCore.NewDefaultMappingCompiler().Compile(bad));
            Assert.Contains("ID", e.Message);
        }

        [Fact]
        public void DecimalFormatReadsAFrenchDecimalComma()
        {
            // Both separators are accepted: "12,5" reads as 12.5, "1,234" with no dot reads as
            // 1234, and "1 234,56" with a space reads as 1234.56.
            var values = new[] { "1234,56", "12,5", "1,234.56", "1,234", "1 234,56" }.Select(DecimalFormatElem.TryConvertToDecimal);

            Assert.Equal(new decimal?[] { 1234.56m, 12.5m, 1234.56m, 1234m, 1234.56m }, values);
        }

        [Fact]
        public void PortableFileKeepsTheBytesOfAStream()
        {
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0xFF, 0x00 };

            Assert.Equal(png, PortableFile.CreateFromStream("logo.png", new MemoryStream(png)).GetDecodedBytes());
        }
    }
}
