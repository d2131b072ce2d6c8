// Test helper: the host's part is 003's start-up, which registers the five conversion modules,
// a file controller and the tax library (the program's folder). The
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

        // The host is 003's start-up (as the IO tests run it when the tests load).
        static ModuleHost() => BRINEMEXWrapperLibrary.Configuration.Initializer.ThrowIfIncomplete();

        internal static void Ensure() { }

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
    }
}
