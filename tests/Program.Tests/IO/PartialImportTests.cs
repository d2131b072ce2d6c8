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
using Unity;
using Xunit;

namespace Program.Tests.IO
{
    /// <summary>
    /// A partial import the way a converter module (NOA, AFR, FENVALIN) is wired: its factory is
    /// registered through ConversionCore.RegisterFactory at start-up, then the host parses a text
    /// under the module's name and runs its partial importer.
    /// </summary>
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

        // The host's start-up (003) runs once a process, as the tests load, and the module joins
        // its container there: the conversion core keeps the registrations it first reads.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            BRINEMEXWrapperLibrary.Configuration.Initializer.ThrowIfIncomplete();
            var unity = CommonServiceLocator.ServiceLocator.Current.GetInstance<Unity.IUnityContainer>();
            ConversionCore.RegisterFactory<IPartialImporter>((t, n, o) => unity.RegisterInstance(t, n, o), new LinesFactory());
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

namespace System.Runtime.CompilerServices
{
    // The compiler's module initializer, which .NET Framework 4.8 does not declare.
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
