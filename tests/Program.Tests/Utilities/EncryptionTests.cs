/*
 * Tests string helpers. Encryption must round-trip text with its phrase and refuse a short phrase.
 * XmlFormatter.CleanXml must drop a character reference that XML cannot carry and keep a valid
 * one. ContentFormatter must leave an unclosed brace as literal text.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;
using Xunit;

namespace Program.Tests.Utilities
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptedTextDecryptsWithItsPhrase()
        {
            var secret = Encryption.EncryptString("<DataSource user='x'/>", "BANKFEED-2024");

            Assert.NotEqual("<DataSource user='x'/>", secret);
            Assert.Equal("<DataSource user='x'/>", Encryption.DecryptString(secret, "BANKFEED-2024"));
        }

        [Fact]
        public void PhraseShorterThanEightCharactersIsRefused()
        {
            // The phrase here has five characters.
            Assert.Throws<FormatException>(() => Encryption.EncryptString("text", "short"));
        }

        [Fact]
        public void CleanedXmlLosesOnlyItsBadCharacterReferences()
        {
            Assert.Equal("xyA", XElement.Parse(XmlFormatter.CleanXml("<a>x&#x1F;y&#x41;</a>")).Value);
        }

        [Fact]
        public async Task ABraceThatIsNeverClosedIsKeptAsText()
        {
            // The call runs on a worker task raced against a ten-second delay, so a loop that
            // never ends fails the test instead of hanging it.
            var text = Task.Run(() => ContentFormatter.SubstituteValuesStatic("{yyyy"));
            Assert.Same(text, await Task.WhenAny(text, Task.Delay(10000)));
            Assert.Equal("{yyyy", await text);
            Assert.Equal("Rate {$rate", ContentFormatter.SubstituteGlobalValues("Rate {$rate", null));
        }
    }
}
