using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Xml.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using Xunit;

namespace Program.Tests.DataProvider
{
    public class DataProviderTests
    {
        /// <summary>A filing file held in memory; persisting only counts.</summary>
        private sealed class MemoryFile : IFileProvider
        {
            public int Persisted;
            public ReaderWriterLockSlim XmlLock { get; } = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            public XDocument FilingXML { get; private set; }
            public void LoadFileFromXml(XDocument xml) { FilingXML = xml; }
            public BrinemexErrorCodes LoadFile() { return BrinemexErrorCodes.UF_OK; }
            public void PersistFiling() { Interlocked.Increment(ref Persisted); }
            public void SetDirty() { }
            public void SetClean() { }
            public bool IsDirty() { return false; }
            public bool SysDirty { get; set; }
            public TaxTypeEnum TaxType => TaxTypeEnum.T1;
            public short TaxYear => 2024;
            public Guid FilingID => Guid.Empty;
            public string FileSchema => null;
            public bool HasPermanentFile { get; set; }
            public string ZipFileName { get; set; }
            public string PermFileName { get; set; }
            public string ProductVersion => null;
            public void RefreshFilingInfo() { }
            public void SavePermanentFile(string fileName) { }
            public void SavePermanentFile() { }
            public void SavePermanentFile(string fileName, string taxType, short taxYear) { }
            public SecureString GetUserInfo() { return null; }
            public string SuggestFileName() { return null; }
            public void ChangeUserPassword(string newPassword) { }
            public void UpdateFilingID(Guid newID) { }
            public IEnumerable<ISnapshotData> GetSnapshots() { return Enumerable.Empty<ISnapshotData>(); }
            public bool AddSnapShot(ISnapshotData snapshot) { return false; }
            public bool DeleteSnapShot(Guid snapshotID) { return false; }
            public ISnapshotData GetSnapshot(Guid snapshotID) { return null; }
            public void Dispose() { }
        }

        [Fact]
        public void FilingWithAnApplicantAndAPlanIsStoredAndReadBack()
        {
            var provider = new global::DataProvider.DataProvider();
            var file = new MemoryFile();
            var request = new DataRequest(Guid.NewGuid(), Guid.NewGuid(), TaxTypeEnum.T1, 2024) { ApplicantID = 1, PlanID = 1 };
            Assert.True(provider.AddFileProvider(request.FilingID, file));

            Assert.True(provider.AddFiling(request));
            Assert.True(provider.AddApplicant(request));
            Assert.True(provider.AddPlan(request));
            var data = KeywordFactory.ReadDataXml(XElement.Parse("<Data><S k=\"101\"><V id=\"1\" type=\"7\">Jane</V></S></Data>"));
            Assert.True(provider.UpdateData(request, data));

            var filing = provider.GetFiling(request);
            Assert.Equal(request.FilingID, filing.FilingID);
            Assert.Equal(2024, filing.TaxYear);
            Assert.Equal((short)1, provider.GetApplicants(request).Single().ApplicantID);
            Assert.Equal((short)1, provider.GetPlans(request).Single().PlanID);
            Assert.Equal("Jane", provider.GetPlanData(request).Single().GetValues.Single().Value);
        }

        [Fact]
        public void UnknownFilingReadsAsNoFiling()
        {
            var provider = new global::DataProvider.DataProvider();
            var request = new DataRequest(Guid.NewGuid(), Guid.NewGuid(), TaxTypeEnum.T1, 2024);

            Assert.Null(provider.GetFiling(request));
            Assert.Empty(provider.GetApplicants(request));
        }
    }
}
