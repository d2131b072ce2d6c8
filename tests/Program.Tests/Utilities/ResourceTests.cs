using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Resources;
using Xunit;

namespace Program.Tests.Utilities
{
    public class ResourceTests
    {
        [Fact]
        public void ResolverReadsTheTextsInEachLanguage()
        {
            Resolver.SetProvider(new ResourceProvider());

            Assert.Equal("Click here to fix.", Resolver.Get("DDMStrings.ClickHereToFix", LanguageEnum.en));
            Assert.Equal("Cliquez ici pour corriger.", Resolver.Get("DDMStrings.ClickHereToFix", LanguageEnum.fr));
            Assert.Equal("This file cannot be imported.", Resolver.Get("BRINEMEX.Resources.Strings.FileNotValid"));
            Assert.Null(Resolver.Get("Strings.NoSuchKey"));
        }
    }
}
