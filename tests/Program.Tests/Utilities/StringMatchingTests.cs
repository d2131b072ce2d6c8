using System;
using BRINEMEX.Utilities.Tools.StringMatching;
using Xunit;

namespace Program.Tests.Utilities
{
    public class StringMatchingTests
    {
        [Theory]
        [InlineData(StringMatchingOptions.IgnoreWhiteSpace, "  Jean  Côté ", "JeanCôté")]
        [InlineData(StringMatchingOptions.TrimAndReduceWhiteSpace, "  Jean \t Côté ", "Jean Côté")]
        [InlineData(StringMatchingOptions.RemoveSpecialCharacters, "Côté-Smith, #2", "CôtéSmith 2")]
        [InlineData(StringMatchingOptions.FuzzyMatch, "CÔTÉ", "cote")]
        public void OptionsNormalizeTheText(StringMatchingOptions options, string text, string normalized)
        {
            Assert.Equal(normalized, StringMatchingHelpers.NormalizeString(text, options));
        }

        [Fact]
        public void FuzzyComparerMatchesNearNamesOnly()
        {
            var comparer = new LevenshteinDistanceEqualityComparer(StringMatchingOptions.TrimAndReduceWhiteSpace | StringMatchingOptions.RemoveSpecialCharacters | StringMatchingOptions.FuzzyMatch);

            Assert.True(comparer.Equals("ROYAL BANK  OF CANADA", "Royal Bank of Canada."));
            Assert.False(comparer.Equals("Royal Bank", "Banque Nationale"));
            Assert.Throws<ArgumentException>(() => new LevenshteinDistanceEqualityComparer(1.5f));
        }
    }
}
