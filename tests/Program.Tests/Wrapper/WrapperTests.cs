/*
 * Tests the wrapper library the way a host drives it: registrations in the service locator, a
 * return file's load, reload, close and rejection paths, and the field formatter's output. xUnit
 * builds a new instance for each test and disposes it afterwards. Each test therefore gets its own
 * temporary directory, and the shared ConfigValues singleton is restored after every test. The
 * "WinContext" collection keeps these tests from running in parallel with others in that
 * collection, which share that global state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRINEMEX.Factory.Source.Internal;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO;
using BRINEMEXWrapperLibrary;
using BRINEMEXWrapperLibrary.Configuration;
using BRINEMEXWrapperLibrary.Extensions;
using CommonServiceLocator;
using Modules.WinContext.Secure;
using Program.Tests.WinContext;
using Xunit;

namespace Program.Tests.Wrapper
{
    /// <summary>
    /// 003, as the host meets it: the start-up (configuration from the DTWUTIL stand-in, the Unity
    /// container with every module) and a return file opened, read as a filing and closed.
    /// </summary>
    [Collection("WinContext")]
    public class WrapperTests : IDisposable
    {
        /// <summary>
        /// The "N" GUID format gives 32 hex digits with no hyphens, so each test instance writes to
        /// its own folder.
        /// </summary>
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "WrapperTests", Guid.NewGuid().ToString("N"));
        private readonly (TaxTypeEnum, short, string) _Config;

        public WrapperTests()
        {
            Initializer.ThrowIfIncomplete();
            // Snapshot taken after the initializer check so Dispose can write back whatever a test
            // changes on the shared singleton.
            _Config = (ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear, ConfigValues.Instance.TempPath);
            Directory.CreateDirectory(_Dir);
        }

        public void Dispose()
        {
            (ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear, ConfigValues.Instance.TempPath) = _Config;
            // The recursive delete also removes the return files and copies a test leaves behind.
            Directory.Delete(_Dir, true);
        }

        [Fact]
        public void StartupRegistersEveryModuleAndNamedFactory()
        {
            var locator = ServiceLocator.Current;
            // Each name must resolve to a registered converter factory.
            string[] converters = { "[TDFT1]", "[AFRT1]", "[AFRT2]", "[NOAT2]",
                "[EFILET3010]", "[EFILET3]", "[EFILET3M]", "[EFILET3RCA]", "[EFILET1135]", "[SPQ]" };
            foreach (string name in converters)
            {
                Assert.NotNull(locator.GetInstance<IDataConverterFactory>(name));
            }
            // The conversion core sees the same container through its own locator.
            var sources = BRINEMEX.Utilities.ServiceLocator.Current.GetAllInstances<IFileProviderEx>().Select(p => p.SourceIdentifier);
            // Superset passes when every source the core reports is one of these five, so it fails
            // on an unexpected source but not on a missing one.
            Assert.Superset(new HashSet<string> { "[AFRT1]", "[AFRT2]", "[BRINEMEX-WIN]", "[NOAT2]", "[TDFT1]" }, sources.ToHashSet());
            Assert.Contains(locator.GetAllInstances<IExternalImporter>(), i => i is BRINEMEXImporterIntoDT);
            Assert.Equal(typeof(Modules.WinContext.SessionProvider), locator.GetInstance<ISessionProvider>().GetType());
            // What 005's managers resolve.
            Assert.IsType<BRINEMEX.Resources.ResourceProvider>(locator.GetInstance<IResourceProvider>());
            // Same checks reference identity: one registered object serves both interfaces.
            Assert.Same(locator.GetInstance<IConversionProvider>(), locator.GetInstance<ILegacyProvider>());
            Assert.IsType<Modules.WinContext.SubscriptionProvider>(locator.GetInstance<ISubscriptionProvider>());

            // "[BRINEMEX-WIN]" is accepted as a file provider source above, yet resolving it as a
            // converter factory must throw.
            Assert.Throws<ActivationException>(() => locator.GetInstance<IDataConverterFactory>("[BRINEMEX-WIN]"));
        }

        [Fact]
        public void HostOpensReturnFileReadsItAndClosesIt()
        {
            string path = ReturnFileTests.WriteReturn(_Dir, Guid.NewGuid());
            // No version file exists yet, so construction is expected to fail.
            Assert.Throws<ConversionException>(() => new BRINEMEXWrapperCS((int)TaxTypeEnum.T1, 2024));

            // The installed library proves itself by its version file.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // The version file's name comes from the library provider for T1 2024 and is placed in
            // the base directory.
            string versionFile = Path.Combine(root, new SimpleLibraryProvider(root).GetVersionFileName(TaxTypeEnum.T1, 2024));
            File.WriteAllText(versionFile, "24.1");
            try
            {
                var wrapper = new BRINEMEXWrapperCS((int)TaxTypeEnum.T1, 2024);

                var filing = wrapper.LoadFile(path, UX.RetractS("secret"));
                Assert.Equal(2024, filing.TaxYear);
                Assert.Equal(1, filing.Applicants.Single().ApplicantID);
                // Open, the file can't be opened again; closed, it can.
                Assert.ThrowsAny<IOException>(() => wrapper.LoadFile(path, UX.RetractS("secret")));
                wrapper.CloseFile(filing.FilingID.ToString());
                // Closing the reload here matters: the wrong-password load below would otherwise
                // fail as an open file rather than with IncorrectValueType.
                wrapper.CloseFile(wrapper.LoadFile(path, UX.RetractS("secret")).FilingID.ToString());

                var wrong = Assert.Throws<ConversionException>(() => wrapper.LoadFile(path, UX.RetractS("nope")));
                Assert.Equal(ConversionErrorCode.IncorrectValueType, wrong.ErrorCode);

                // A file named for an earlier year than its own is not this product's to open.
                string older = Path.Combine(_Dir, "smith" + Modules.WinContext.FileHelper.SuggestFileExtension(2023));
                // Same contents, but the extension is the one suggested for 2023.
                File.Copy(path, older);
                var refused = Assert.Throws<ConversionException>(() => wrapper.LoadFile(older, UX.RetractS("secret")));
                Assert.Equal(ConversionErrorCode.FileTypeNotSupported, refused.ErrorCode);
            }
            finally
            {
                // Removing the file leaves the library missing again, which the failing
                // construction at the top of this test relies on.
                File.Delete(versionFile);
            }
        }

        [Fact]
        public void PostalCodeAndSinKeepTheirCharactersWhateverTheirSpacing()
        {
            // The formatter is found by name in the assembly that holds NOA; the true argument
            // lets Activator use a non-public constructor.
            var formatter = (ITaxDataFieldFormatter)Activator.CreateInstance(typeof(NOA).Assembly.GetType("BRINEMEXWrapperLibrary.RetroTaxFieldFormatter"), true);

            // Six characters gain a space after the third.
            Assert.Equal("K1A 0B1", formatter.Format("K1A0B1", KeywordDataType.Postal));
            Assert.Equal("K1A 0B1", formatter.Format("K1A 0B1", KeywordDataType.Postal));
            // A three-character value comes back unchanged.
            Assert.Equal("K1A", formatter.Format("K1A", KeywordDataType.Postal));
            // Nine digits come out grouped 3-3-3 with hyphens, whatever their spacing going in.
            Assert.Equal("123-456-789", formatter.Format("123456789", KeywordDataType.SIN));
            Assert.Equal("123-456-789", formatter.Format("123 456 789", KeywordDataType.SIN));
            Assert.Equal("123-456-789", formatter.Format("123-456-789", KeywordDataType.SIN));
        }
    }
}
