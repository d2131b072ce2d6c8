/*
 * Writes a return file through FileProvider and checks that a return whose extension differs only
 * in letter case still opens while a leftover .tmp file sits beside it. WriteReturn changes
 * ConfigValues.Instance, a shared singleton. For that reason the WinContext collection disables
 * parallel runs, and the open test restores the saved settings in its finally block.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Utilities.Parsers;
using Modules.WinContext;
using Modules.WinContext.Secure;
using Xunit;

namespace Program.Tests.WinContext
{
    /// <summary>
    /// Tests in this collection run one at a time and never alongside other collections, because
    /// they change process-wide configuration.
    /// </summary>
    [CollectionDefinition("WinContext", DisableParallelization = true)]
    public class WinContextCollection { }

    /// <summary>
    /// 002's return files, written by FileProvider as the product writes them (the wrapper's tests open them).
    /// </summary>
    public static class ReturnFileTests
    {
        /// <summary>
        /// A new 2024 return saved as the product saves it: applicant Smith, password "secret".
        /// </summary>
        internal static string WriteReturn(string dir, Guid filingID)
        {
            // WriteReturn leaves these three settings changed. Callers save and restore them, as
            // the open test does.
            ConfigValues.Instance.TaxType = TaxTypeEnum.T1;
            ConfigValues.Instance.TaxYear = 2024;
            ConfigValues.Instance.TempPath = dir;
            // The extension comes from FileHelper for year 2024, and the open test upper-cases
            // whatever it returns.
            string path = Path.Combine(dir, "smith" + FileHelper.SuggestFileExtension(2024));
            using (var provider = new FileProvider("24.1", 7, path))
            {
                // The filing XML is loaded, a password is set, and the file is saved. The open
                // test must pass the same password back to read it.
                provider.LoadFileFromXml(XDocument.Parse(
                    $"<Filing id='{filingID}' year='2024' type='T1'><Applicant id='1' name='Smith'><Plan id='1'><Data/></Plan></Applicant></Filing>"));
                provider.ChangeUserPassword("secret");
                provider.SavePermanentFile();
            }
            return path;
        }
    }

    [Collection("WinContext")]
    public class ReturnFileOpenTests
    {
        [Fact]
        public void AReturnWhoseExtensionDiffersInCaseOpensBesideALeftoverTempCopy()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ReturnFileTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var saved = (ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear, ConfigValues.Instance.TempPath);
            try
            {
                string path = ReturnFileTests.WriteReturn(dir, Guid.NewGuid());
                string upper = Path.ChangeExtension(path, Path.GetExtension(path).ToUpperInvariant());
                File.Move(path, upper);
                // An empty file named after the upper-case path plus .tmp is left beside the
                // renamed return.
                File.WriteAllText(upper + ".tmp", "");

                // The open runs on a task waited for up to 60 seconds, so an open that never
                // returns fails with a message instead of hanging the run.
                var open = Task.Run(() =>
                {
                    using (var provider = new FileProvider(2024, upper, "24.1", 7, UX.Retract("secret")))
                        return provider.LoadFile();
                });
                Assert.True(open.Wait(TimeSpan.FromSeconds(60)), "the open never ends");
                Assert.Equal(BrinemexErrorCodes.OK, open.Result);
            }
            finally
            {
                (ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear, ConfigValues.Instance.TempPath) = saved;
                // The recursive delete removes the return and its .tmp file together with the
                // folder.
                Directory.Delete(dir, true);
            }
        }
    }
}
