using System;
using System.IO;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Utilities.Parsers;
using Modules.WinContext;
using Modules.WinContext.Secure;
using Xunit;

namespace Program.Tests.WinContext
{
    [CollectionDefinition("WinContext", DisableParallelization = true)]
    public class WinContextCollection { }

    /// <summary>
    /// 002's return files: written by FileProvider under a password, read back with their format
    /// and year detected, and refused under another password.
    /// </summary>
    [Collection("WinContext")]
    public class ReturnFileTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "WinContextTests", Guid.NewGuid().ToString("N"));
        private readonly (TaxTypeEnum, short, string) _Config =
            (ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear, ConfigValues.Instance.TempPath);

        public ReturnFileTests()
        {
            Directory.CreateDirectory(_Dir);
        }

        public void Dispose()
        {
            (ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear, ConfigValues.Instance.TempPath) = _Config;
            Directory.Delete(_Dir, true);
        }

        /// <summary>
        /// A new 2024 return saved as the product saves it: applicant Smith, password "secret".
        /// </summary>
        internal static string WriteReturn(string dir, Guid filingID)
        {
            ConfigValues.Instance.TaxType = TaxTypeEnum.T1;
            ConfigValues.Instance.TaxYear = 2024;
            ConfigValues.Instance.TempPath = dir;
            string path = Path.Combine(dir, "smith" + FileHelper.SuggestFileExtension(2024));
            using (var provider = new FileProvider("24.1", 7, path))
            {
                provider.LoadFileFromXml(XDocument.Parse(
                    $"<Filing id='{filingID}' year='2024' type='T1'><Applicant id='1' name='Smith'><Plan id='1'><Data/></Plan></Applicant></Filing>"));
                provider.ChangeUserPassword("secret");
                provider.SavePermanentFile();
            }
            return path;
        }

        [Fact]
        public void WrittenReturnIsReadBackWithItsFormatAndYear()
        {
            var id = Guid.NewGuid();
            string path = WriteReturn(_Dir, id);

            Assert.True(FileHelper.IsNxFile(path, out TaxTypeEnum type, out short year));
            Assert.Equal((TaxTypeEnum.T1, (short)2024), (type, year));
            Assert.Equal((short)2024, FileHelper.DetectYear(path));
            Assert.False(FileHelper.IsNxFile(Path.Combine(_Dir, "smith.u24.tmp"), out _, out _));

            // The desktop's way: open, then give the password.
            using (var provider = new FileProvider(2024, path, "24.1", 7))
            {
                Assert.True(provider.SetUserPassword("secret"));
                Assert.Equal(BrinemexErrorCodes.OK, provider.LoadFile());
                Assert.Equal(id, provider.FilingID);
                Assert.Equal("Smith", (string)provider.FilingXML.Root.Element("Applicant").Attribute("name"));
            }
        }

        [Fact]
        public void AnotherPasswordIsRefused()
        {
            string path = WriteReturn(_Dir, Guid.NewGuid());

            using (var provider = new FileProvider(2024, path, "24.1", 7))
            {
                Assert.Equal(BrinemexErrorCodes.IncorrectPassword, provider.LoadFile());
                Assert.False(provider.SetUserPassword("nope"));
            }
        }
    }
}
