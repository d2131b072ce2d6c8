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
    }
}
