using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Utilities.Tools;
using Xunit;

namespace Program.Tests.Utilities
{
    public class RelevanceTests
    {
        [Fact]
        public void RelevanceSerializesAndReadsBack()
        {
            var relevance = RelevanceBuilder.AddEnum(TaxJurisdiction.QC);
            relevance = RelevanceBuilder.AddApplicants(relevance, new[] { ApplicantType.Spouse });
            relevance = relevance.NotStructures(new[] { StructureType.Pseudo });

            var includes = RelevanceBuilder.SerializeIncludes(relevance);
            var excludes = RelevanceBuilder.SerializeExcludes(relevance);
            var back = RelevanceBuilder.Deserialize(includes, excludes);

            Assert.True(RelevanceBuilder.AreEqual(relevance, back));
            Assert.True(back.CheckJur(TaxJurisdiction.QC));
            Assert.False(back.CheckJur(TaxJurisdiction.ON));
            Assert.False(back.CheckStructure(StructureType.Pseudo));
            Assert.True(RelevanceBuilder.AddEnum(null).Null);
        }

        [Fact]
        public void UnknownPartPrefixIsRefused()
        {
            Assert.Throws<FormatException>(() => RelevanceBuilder.Deserialize("X:QC"));
        }
    }
}
