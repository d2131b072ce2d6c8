using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;
using Xunit;

namespace Program.Tests.IO
{
    /// <summary>
    /// A partial import the way a converter module (NOA, AFR, FENVALIN) is wired: its factory is
    /// registered through ConversionCore.RegisterFactory at start-up, then the host parses a text
    /// under the module's name and runs its partial importer.
    /// </summary>
    [Collection("ServiceLocator")]
    public class PartialImportTests
    {
        const string Module = "[LINES]";

        // The module: "LINES" then one "group=value" per line.
        class LinesProvider : BaseFileProviderEx
        {
            public LinesProvider() : base(Module) { }
            LinesProvider(LinesProvider other, Guid user) : base(other, user) { }

            public override IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null) => null;

            public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null)
            {
                using (StreamBookmark.Rewind(sourceStream))
                    if (!new StreamReader(sourceStream, Encoding.UTF8, false, 1024, true).ReadLine().StartsWith("LINES")) return null;
                return new LinesProvider(this, userID) { UnderlyingStream = sourceStream, TaxType = TaxTypeEnum.T1, TaxYear = 2023 };
            }
        }

        class LinesImporter : BasePartialImporter
        {
            public LinesImporter() : base(Module) { }

            public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context) =>
                new StreamReader(provider.UnderlyingStream, context.StreamEncoding).ReadToEnd().Split('\n').Skip(1)
                    .Select(l => l.Split('='))
                    .Select(p => new xData { ID = IDT.Parse("#G*" + p[0]).CopyIdentifier(), Values = new List<xVal> { new xVal { ID = 1, Type = ValType.String, Value = p[1] } } })
                    .ToList();
        }

        class LinesFactory : BasePartialImportFactory
        {
            public LinesFactory() : base(Module, () => new LinesProvider()) { }
            public override IPartialImporter GetImporter() => new LinesImporter();
        }

        // What the host's container does with the module's registrations.
        class Locator : IServiceLocator
        {
            public readonly List<Tuple<Type, string, object>> Items = new List<Tuple<Type, string, object>>();
            public object GetInstance(Type serviceType) => GetInstance(serviceType, null);
            public object GetInstance(Type serviceType, string key) => Items.First(i => i.Item1 == serviceType && i.Item2 == key).Item3;
            public T GetInstance<T>() => (T)GetInstance(typeof(T));
            public T GetInstance<T>(string key) => (T)GetInstance(typeof(T), key);
            public IEnumerable<object> GetAllInstances(Type serviceType) => Items.Where(i => i.Item1 == serviceType).Select(i => i.Item3);
            public IEnumerable<T> GetAllInstances<T>() => GetAllInstances(typeof(T)).Cast<T>();
        }

        static PartialImportTests()
        {
            var locator = new Locator();
            locator.Items.Add(Tuple.Create(typeof(IFileControllerEx), (string)null, (object)new BaseExternalFileController()));
            ConversionCore.RegisterFactory<IPartialImporter>((t, n, o) => locator.Items.Add(Tuple.Create(t, n, o)), new LinesFactory());
            ServiceLocator.SetLocatorProvider(locator);
        }

        [Fact]
        public void ParsedTextIsImportedByTheRegisteredModule()
        {
            var provider = ConversionCore.ParseExact(Module, Guid.NewGuid(), "LINES\n30=ab\n31=cd");
            var importer = ConversionCore.GetPartialImporter(provider);

            var data = importer.Import(provider, ConversionCore.SetupNewImportContext(provider));

            Assert.Same(ConversionCore.GetPartialImporterExact(Module), importer);
            Assert.Equal(new[] { "#G*30", "#G*31" }, data.Select(d => IDT.Print(d.GetID)));
            Assert.Equal(2023, provider.TaxYear);
        }

        [Fact]
        public void TextNoModuleReadsIsRefused()
        {
            var e = Assert.Throws<ConversionException>(() => ConversionCore.ParseExact(Module, Guid.NewGuid(), "CSV\n30,ab"));
            Assert.Equal(ConversionErrorCode.FileNotLoaded, e.ErrorCode);
        }
    }
}
