// Test helper: the host's part, as 003's Initializer and UnityConfiguration do it (or 003's own
// start-up, once 003 is in the build). The five conversion modules register through their
// Configure.Container; a file controller and the tax library (the program's folder) are
// registered beside them, and both service locators point at the lot. The
// tests make the mapping packages in their plainest form: a plain zip of Mappings/ (maps in the
// mapping language, listed in _index.txt and _entry.txt) and Schemas/. The product's own packages
// are protected with its hidden key: nothing decodes them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions;
using BRINEMEX.Utilities.Tools;
using CommonServiceLocator;

namespace Program.Tests.ConversionModules
{
    internal static class ModuleHost
    {
        internal const string Map = "http://conversions.example/v1/mapping";

        internal static readonly string Library = AppDomain.CurrentDomain.BaseDirectory;

        private static readonly List<string> _Written = new List<string>();

        private static readonly Locator _Locator;

        static ModuleHost()
        {
            // The conversion core keeps the registrations it sees first, so a process has one
            // host: once 003 is in the build, its start-up is that host.
            var startup = Type.GetType("BRINEMEXWrapperLibrary.Configuration.Initializer, BRINEMEX");
            if (startup != null)
            {
                startup.GetMethod("ThrowIfIncomplete").Invoke(null, null);
                return;
            }
            var config = ConfigValues.Instance;
            config.RootPath = Library;
            config.TempPath = Path.GetTempPath();
            config.ContentString = "<CONTENT_STRING>";

            _Locator = new Locator();
            _Locator.Add(typeof(ILibraryProvider), null, new FolderLibrary());
            _Locator.Add(typeof(IFileControllerEx), null, new BaseExternalFileController());
            global::Modules.T1.Conversions.AFR.Configure.Parameter("MinSupportedYear", 2020);
            global::Modules.T1.Conversions.AFR.Configure.Container(_Locator.Add);
            global::Modules.T1.Conversions.FENVALIN.Configure.Parameter("MinSupportedYear", 2020);
            global::Modules.T1.Conversions.FENVALIN.Configure.Container(_Locator.Add);
            global::Modules.T2.Conversions.AFR.Configure.Container(_Locator.Add);
            global::Modules.T2.Conversions.NOA.Configure.Container(_Locator.Add);
            global::Modules.TX.Map.EFILE.Configure.Container(_Locator.Add);
        }

        internal static void Ensure()
        {
            if (_Locator != null)
            {
                ServiceLocator.SetLocatorProvider(() => _Locator);
                BRINEMEX.Utilities.ServiceLocator.SetLocatorProvider(_Locator);
            }
        }

        internal static IConversionContext Context(TaxTypeEnum type, short year)
            => new ConversionContext { { "TaxType", type }, { "TaxYear", year } };

        internal static IDataConverterFactory Factory(string name)
            => ServiceLocator.Current.GetInstance<IDataConverterFactory>(name);

        /// <summary>
        /// An import package: the down map takes the source's Amount into the intermediate XF form,
        /// the up map (XF-BRINEMEX) makes keyword 12075 of it, checked by Schemas/Structure_.xsd.
        /// </summary>
        internal static void WriteImportPackage(string name, string downMap, string root, string ns)
        {
            WritePackage(name, new Dictionary<string, string>
            {
                [downMap] = $"<{root} xmlns='{ns}' xmlns:m='{Map}' m:name='{downMap}' m:template-for='XF'><Amount m:value-for='Amount'/></{root}>",
                ["XF-BRINEMEX"] = $"<Data xmlns:m='{Map}' m:name='XF-BRINEMEX'><S k='12075'><V id='1' type='Currency'><m:value-of>Amount</m:value-of></V></S></Data>",
                ["Schemas/Structure_.xsd"] = StructureXsd,
            });
        }

        /// <summary>
        /// Entries named without a folder are maps, under Mappings/ and listed as entry points.
        /// </summary>
        internal static void WritePackage(string name, IDictionary<string, string> entries)
        {
            var maps = entries.Keys.Where(k => !k.Contains("/")).ToList();
            var index = string.Join("\n", maps.Select(m => $"Mappings/{m}.xml|{m}"));
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("Mappings/_index.txt", index, Encoding.UTF8);
                zip.AddEntry("Mappings/_entry.txt", index, Encoding.UTF8);
                foreach (var entry in entries)
                    zip.AddEntry(maps.Contains(entry.Key) ? $"Mappings/{entry.Key}.xml" : entry.Key, entry.Value, Encoding.UTF8);
                zip.Save(Path.Combine(Library, name));
            }
            _Written.Add(Path.Combine(Library, name));
        }

        internal static void DeletePackages()
        {
            _Written.ForEach(File.Delete);
            _Written.Clear();
        }

        private const string StructureXsd =
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='Data'><xs:complexType><xs:sequence>" +
            "<xs:element name='S' maxOccurs='unbounded'><xs:complexType><xs:sequence>" +
            "<xs:element name='V' maxOccurs='unbounded'><xs:complexType><xs:simpleContent><xs:extension base='xs:string'>" +
            "<xs:attribute name='id' type='xs:unsignedByte'/><xs:attribute name='type' type='xs:string'/>" +
            "</xs:extension></xs:simpleContent></xs:complexType></xs:element>" +
            "</xs:sequence><xs:attribute name='k' type='xs:int'/></xs:complexType></xs:element>" +
            "</xs:sequence></xs:complexType></xs:element></xs:schema>";

        private class Locator : ServiceLocatorImplBase, BRINEMEX.Infrastructure.Interfaces.Misc.IServiceLocator
        {
            private readonly List<Tuple<Type, string, object>> _Items = new List<Tuple<Type, string, object>>();

            public void Add(Type type, string name, object instance) => _Items.Add(Tuple.Create(type, name, instance));

            protected override object DoGetInstance(Type type, string key)
                => _Items.First(i => i.Item1 == type && (key == null || i.Item2 == key)).Item3;

            protected override IEnumerable<object> DoGetAllInstances(Type type)
                => _Items.Where(i => i.Item1 == type).Select(i => i.Item3);
        }

        /// <summary>
        /// The library's files by name, read as bytes. (003 registers SimpleLibraryProvider, which
        /// reads them as text, ResourceType.Beacon: a binary package does not survive that.)
        /// </summary>
        private class FolderLibrary : ILibraryProvider
        {
            public IResourceInstance GetResource(string type, short year, string name, bool stableonly = true, string version = null)
            {
                var path = Path.Combine(Library, name);
                return File.Exists(path) ? SerializeResource.DeserializeFile(path, ResourceType.File) : null;
            }

            public IResourceInstance GetResource(string type, short year, string name, string version) => GetResource(type, year, name, true, version);

            public IEnumerable<IResourceInstance> GetResources(string type, short year, string name, string version = null, bool stable = true) => Enumerable.Empty<IResourceInstance>();

            public bool AddResource(string taxtype, short year, IResourceInstance resource, bool stable, string version) => false;

            public bool AddResources(string taxtype, short year, IEnumerable<IResourceInstance> resources, bool stable, string version) => false;

            public bool UpdateLibrary(string taxtype, short year, string version, bool setStable, bool setActive) => false;
        }
    }
}
