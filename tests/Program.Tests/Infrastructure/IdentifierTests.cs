using System;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using Xunit;

namespace Program.Tests.Infrastructure
{
    public class IdentifierTests
    {
        [Fact]
        public void StructureIdentifierParsesAndPrintsBack()
        {
            var id = IDT.Parse("#G*30:K*5:I2");

            Assert.Equal(IdentifierType.Structure, id.Type);
            Assert.Equal("#G*30:K*5:I2", IDT.Print(id));
        }

        [Fact]
        public void ComparesPartsInstancesAndTemplates()
        {
            var a = IDT.Parse("#G*30:K*5:I2");
            var b = IDT.Parse("#G*30:K*5:I3");
            var template = IDT.Parse("#G*30:K*5:I0");

            Assert.True(a.CompareParts(b));
            Assert.False(a.Compare(b));
            Assert.True(a.CompareIdentPart(PartKey.Keyword, 5));
            Assert.Equal("30", a.PrintVal(PartKey.Group));
            // Without the flag only instances match; instance 0 is the template.
            Assert.True(a.CompareTemplate(b));
            Assert.False(template.CompareTemplate(b));
            Assert.True(template.CompareTemplate(b, true));
        }

        [Fact]
        public void NonNumericKeywordDoesNotParse()
        {
            Assert.Throws<FormatException>(() => IDT.Parse("#K*abc"));
        }
    }
}
