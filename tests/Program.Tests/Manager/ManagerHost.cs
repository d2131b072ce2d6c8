using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Manager;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using Modules.WinContext;
using Program.Tests.Factory;
using Program.Tests.Keywords;
using Unity;

namespace Program.Tests.Manager
{
    /// <summary>
    /// What a host of 005 does: 003's start-up, its own SDK handed in (returns made and opened by
    /// 002's FileProvider), and the T1 2020 library, built in compiler mode from the sample library
    /// with the applicant's name taken from keyword 101 (required), a keyword dictionary and one
    /// e-filing service. Each test puts the configuration back.
    /// </summary>
    internal sealed class ManagerHost : IDisposable
    {
        internal const short Year = 2020;

        private sealed class Assist : IAssistSDK
        {
            public IFileProvider CreateFile(Guid filingID, TaxTypeEnum type, short year, string path = null)
            {
                var file = new FileProvider("20.1", 7, path);
                file.LoadFileFromXml(XDocument.Parse($"<Filing id='{filingID}' type='{type}' year='{year}'/>"));
                return file;
            }

            public IFileProvider LoadFile(string path, string pass = null)
            {
                var file = new FileProvider(ConfigValues.Instance.TaxYear, path, "20.1", 7);
                if (file.LoadFile() != BrinemexErrorCodes.OK) throw new InvalidDataException(path);
                return file;
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            BRINEMEXWrapperLibrary.Configuration.Initializer.ThrowIfIncomplete();
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IUnityContainer>().RegisterInstance<IAssistSDK>(new Assist());
        }

        private static readonly Lazy<string> Library = new Lazy<string>(() =>
        {
            var root = StoreFactoryTests.Configure(compiler: true);
            var globals = Path.Combine(root, "XIGL", "_global.xml");
            File.WriteAllText(globals, File.ReadAllText(globals)
                .Replace("<Global id=\"name\" type=\"String\" shared=\"false\" />", "<Global id=\"name\" type=\"String\" shared=\"false\"><Expression>SET($name, ~#K*101.1)</Expression></Global>")
                .Replace("<Global id=\"identifier\" type=\"String\" shared=\"false\" />", "<Global id=\"identifier\" type=\"String\" shared=\"false\"><Value>046454286</Value></Global>")
                .Replace("<Global id=\"date\" type=\"Date\" shared=\"false\" />", "<Global id=\"date\" type=\"Date\" shared=\"false\"><Value>1980-01-01</Value></Global>"));
            // The name is required.
            var structure = Path.Combine(root, "XIGL", "_structure.xml");
            File.WriteAllText(structure, File.ReadAllText(structure).Replace("input=\"Text\" />", "input=\"Text\"><Required>true</Required></V>"));
            // The store reads service.xml under the root path the process first had.
            File.WriteAllText(new BRINEMEX.Utilities.Tools.XmlProvider().MapPath("service.xml"), "<Root><Service jur='CRA' name='T1General' active='true'/></Root>");
            foreach (var language in "EF")
                DictionaryFile.Write(root, "dt1w1_20.dt" + language, new DictionaryFile.Keyword { Id = 101, Name = "NAME", Type1 = 1 });
            return root;
        });

        private readonly StoreFactoryTests configuration = new StoreFactoryTests();
        private readonly string saved = ConfigValues.Instance.TempPath;
        internal readonly string Dir = Path.Combine(Path.GetTempPath(), "ManagerTests", Guid.NewGuid().ToString("N"));

        public ManagerHost()
        {
            var root = Library.Value;
            var config = ConfigValues.Instance;
            config.RootPath = root;
            config.SchemaRootPath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ManagerHost).Assembly.CodeBase).LocalPath), "Factory", "Schemas");
            config.IsCompiler = true;
            config.LibrarySource = LibrarySourceEnum.NxglStatic;
            config.TaxType = TaxTypeEnum.T1;
            config.TaxYear = Year;
            config.TempPath = Dir;
            Directory.CreateDirectory(Dir);
        }

        public void Dispose()
        {
            configuration.Dispose();
            ConfigValues.Instance.TempPath = saved;
            // A file the library still writes at that moment can make the delete fail; the folder is
            // then left in the system's temporary folder.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        /// <summary>The applicant's name, keyword 101, as the host's interview enters it.</summary>
        internal static bool EnterName(Guid filingID, string name) => new ManagerAPI().UpdateData(filingID, 1, 1, new IStructureData[]
        {
            Shared.Record("#K*101", name),
        });

        /// <summary>The calculated return's pages: "page:field=value ...".</summary>
        internal static string Pages(ICalcData calc) => string.Join(";", calc.GetReturnData.Single().GetPages
            .Select(p => p.ID + ":" + string.Join(" ", p.GetFields.Select(f => $"{f.ID}={f.Value}"))));
    }
}

namespace System.Runtime.CompilerServices
{
    // The compiler's module initializer, which .NET Framework 4.8 does not declare.
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
