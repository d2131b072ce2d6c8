/*
 * Asserts the exact strings that enum values produce through interpolation and
 * DataContractSerializer, and that ValueEnum reads ValType names back.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using Xunit;

namespace Program.Tests.Infrastructure
{
    /// <summary>
    /// Names that files, cultures and descriptor ids are built from. Several names share a value, so
    /// the name printed depends on the order of declaration.
    /// </summary>
    public class EnumNameTests
    {
        /// <summary>
        /// A serializable holder with one member per enum under test. Text and Number are both
        /// PartType, so two of that enum's values can be checked in one document.
        /// </summary>
        [DataContract]
        public class Holder
        {
            [DataMember] public ValType Type;
            [DataMember] public TaxJurisdiction Jurisdiction;
            [DataMember] public PartKey Key;
            [DataMember] public PartType Text, Number;
            [DataMember] public ExpressionObjectType Object;
            [DataMember] public LayoutType Layout;
            [DataMember] public TocType Toc;
            [DataMember] public ValueValidationType Validation;
        }

        [Fact]
        public void PrintsTheOriginalNames()
        {
            // Each alias on the right prints as the name asserted; for example,
            // LanguageEnum.English prints "en".
            Assert.Equal("en fr none", $"{LanguageEnum.English} {LanguageEnum.FRA} {LanguageEnum.None}");
            Assert.Equal("T1 T2", $"{TaxTypeEnum.Personal} {TaxTypeEnum.CorporationTax}");
            Assert.Equal("QC ROC NL", $"{TaxJurisdiction.Quebec} {TaxJurisdiction.RestOfCanada} {TaxJurisdiction.NF}");
            Assert.Equal("ID Keyword Group Enum Instance Type", $"{PartKey.Id} {PartKey.Key} {PartKey.G} {PartKey.E} {PartKey.I} {PartKey.T}");
            // Round trip: each name that ToString gives must parse back to the same ValType
            // through ValueEnum.
            foreach (var type in new[] { ValType.Boolean, ValType.Date, ValType.Currency, ValType.Float,
                                         ValType.Integer, ValType.Enum, ValType.String })
                Assert.Equal(type, type.ToString().ValueEnum());
        }

        [Fact]
        public void DataContractWritesTheOriginalNames()
        {
            var stream = new MemoryStream();
            // Every value set here is an alias. The serializer writes the name asserted below,
            // such as Bool written as Boolean and MRQ written as QC.
            new DataContractSerializer(typeof(Holder)).WriteObject(stream,
                new Holder { Type = ValType.Bool, Jurisdiction = TaxJurisdiction.MRQ, Key = PartKey.K,
                    Text = PartType.Custom, Number = PartType.Field, Object = ExpressionObjectType.D,
                    Layout = LayoutType.section, Toc = TocType.Standard, Validation = ValueValidationType.LengthMinimum });
            var xml = Encoding.UTF8.GetString(stream.ToArray());

            Assert.Contains(">Boolean<", xml);
            Assert.Contains(">QC<", xml);
            Assert.Contains(">Keyword<", xml);
            // The elements carry the field names, so the two PartType values can be told apart:
            // Custom writes String, and Field writes Integer.
            Assert.Contains("<Text>String</Text>", xml);
            Assert.Contains("<Number>Integer</Number>", xml);
            Assert.Contains("<Object>Global</Object>", xml);
            Assert.Contains("<Layout>Section</Layout>", xml);
            Assert.Contains("<Toc>Page</Toc>", xml);
            Assert.Contains("<Validation>Min</Validation>", xml);
        }
    }
}
