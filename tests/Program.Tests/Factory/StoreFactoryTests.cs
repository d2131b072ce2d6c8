/*
 * Builds the library store of a tax type and year from a copy of the sample library. Checks what
 * the store holds, what a missing required global does and what a year with no archive gives.
 * Configure points the process-wide configuration at a new temporary copy, so a test can edit
 * library files without touching the sample. Dispose puts back the values the fields captured.
 * GetStore returns the same object for a repeated type and year, and the tests rely on that.
 */
using System;
using System.IO;
using System.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using Xunit;

namespace Program.Tests.Factory
{
    /// <summary>
    /// The library store of a tax type and year, built in compiler mode from the sample library
    /// (SampleLibrary, schemas from BRINEMEX.Factory/Schemas). The store and the configuration
    /// are process-wide, so these tests run one at a time.
    /// </summary>
    [Collection("Library store")]
    public class StoreFactoryTests : IDisposable
    {
        /// <summary>
        /// These are captured at construction. xUnit makes a new instance for each test and
        /// disposes it afterwards, so each test ends with the configuration it found.
        /// </summary>
        private readonly string rootPath = ConfigValues.Instance.RootPath, schemaRootPath = ConfigValues.Instance.SchemaRootPath;
        private readonly bool isCompiler = ConfigValues.Instance.IsCompiler;
        private readonly LibrarySourceEnum librarySource = ConfigValues.Instance.LibrarySource;
        private readonly TaxTypeEnum taxType = ConfigValues.Instance.TaxType;
        private readonly short taxYear = ConfigValues.Instance.TaxYear;

        /// <summary>The configuration is put back: compiler mode changes how other parts behave.</summary>
        public void Dispose()
        {
            var config = ConfigValues.Instance;
            config.RootPath = rootPath;
            config.SchemaRootPath = schemaRootPath;
            config.IsCompiler = isCompiler;
            config.LibrarySource = librarySource;
            config.TaxType = taxType;
            config.TaxYear = taxYear;
        }

        internal static string Configure(bool compiler)
        {
            // CodeBase is a URI; its local path gives the test assembly's folder, under which the
            // SampleLibrary and Schemas folders are found.
            var here = Path.GetDirectoryName(new Uri(typeof(StoreFactoryTests).Assembly.CodeBase).LocalPath);
            var root = Path.Combine(Path.GetTempPath(), "brinemex-lib-" + Guid.NewGuid().ToString("N"));
            Shared.Copy(Path.Combine(here, "Factory", "SampleLibrary"), root);
            var config = ConfigValues.Instance;
            config.RootPath = root;
            config.SchemaRootPath = Path.Combine(here, "Factory", "Schemas");
            config.IsCompiler = compiler;
            config.LibrarySource = LibrarySourceEnum.NxglStatic;
            config.TaxType = TaxTypeEnum.T1;
            config.TaxYear = 2024;
            return root;
        }

        [Fact]
        public void SampleLibraryBuildsItsStructureTocAndGlobals()
        {
            Configure(compiler: true);

            var store = StoreFactory.GetStore(TaxTypeEnum.T1, 2024);

            // The key order is asserted too, not only the set of keys.
            Assert.Equal(new[] { "name", "identifier", "date", "app", "lic", "lang", "mode" }, store.AllGlobals.Select(g => g.Key));
            Assert.Equal("2", store.AllGlobals.Single(g => g.Key == "mode").Val);
            Assert.Single(store.AllToc);
            Assert.Equal("À propos de vous", store.TocIndex["Ident"].Labels[LanguageEnum.fr]);
            Assert.Equal("Ident", store.TocIndex["Ident"].Pages.Single().Page);
            var name = store.AllStructure.Single(s => IDT.Print(s.ID) == "#K*101");
            Assert.Equal(ValType.String, name.Values.Single().Type);
            Assert.True(store.PageIndex.ContainsKey("Ident"));
            Assert.Same(store, StoreFactory.GetStore(TaxTypeEnum.T1, 2024));
        }

        [Fact]
        public void LibraryWithoutARequiredGlobalIsRefused()
        {
            var root = Configure(compiler: true);
            var globals = Path.Combine(root, "XIGL", "_global.xml");
            // Every line that holds the quoted key "mode" is removed from the copied globals file,
            // and the other globals stay.
            File.WriteAllLines(globals, File.ReadAllLines(globals).Where(l => !l.Contains("\"mode\"")));

            // Year 2023, not 2024, so a store already cached for 2024 by another test cannot come
            // back in place of a new build.
            var e = Assert.Throws<XiglParseException>(() => StoreFactory.GetStore(TaxTypeEnum.T1, 2023));
            Assert.Contains("mode", e.Message);
        }

        [Fact]
        public void MissingArchiveGivesTheEmptyStore()
        {
            // Non-compiler mode, with a year that has no archive in the copy.
            Configure(compiler: false);

            var store = StoreFactory.GetStore(TaxTypeEnum.T1, 2030);

            Assert.Equal(new[] { "cc" }, store.AllGlobals.Select(g => g.Key));
            Assert.Equal(2030, store.TaxYear);
            Assert.Empty(store.AllToc);
            Assert.Same(store, StoreFactory.GetStore(TaxTypeEnum.T1, 2030));
        }
    }
}
