/*
 * Tests the import side: BRINEMEXImporter's non-public ImportPlans fed by a stub IGetData,
 * AlignData.Align renumbering record instances, and two formulas of ProbabilityCalc. Internal
 * types and members are reached by reflection or through Shared.Call, so renaming them breaks
 * these tests at run time rather than at compile time. Each test builds its own data and shares no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions.BRINEMEX;
using BRINEMEX.IO.DataAlignment;
using BRINEMEX.IO.DataIntegration;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;
using Xunit;

namespace Program.Tests.IO
{
    /// <summary>
    /// BRINEMEXImporter as the product's return files are read (L1): plans and their data come
    /// from the provider's IGetData.
    /// </summary>
    public class ImporterTests
    {
        /// <summary>A provider with plans 1 and 2, each holding one record naming its plan.</summary>
        class TwoPlans : IGetData
        {
            /// <summary>
            /// Only GetPlans and GetPlanData answer; every other member throws, so a call to any of
            /// them during the import fails the test.
            /// </summary>
            public IEnumerable<IPlanData> GetPlans(IDataRequest request) => new[] { new xPlan { PlanID = 1 }, new xPlan { PlanID = 2 } };
            /// <summary>
            /// The record's value names request.PlanID, so the expected "plan 1" and "plan 2" show
            /// the importer asked for each plan's data with that plan's own ID.
            /// </summary>
            public IEnumerable<IStructureData> GetPlanData(IDataRequest request) => new[] { Shared.Record("#K*101", "plan " + request.PlanID) };
            public IFilingData GetFiling(IDataRequest request) => throw new NotImplementedException();
            public IApplicantData GetApplicant(IDataRequest request) => throw new NotImplementedException();
            public IEnumerable<IApplicantData> GetApplicants(IDataRequest request) => throw new NotImplementedException();
            public IPlanData GetPlan(IDataRequest request) => throw new NotImplementedException();
            public IEnumerable<IEventData> GetEvents(IDataRequest request) => throw new NotImplementedException();
            public ISnapshotData GetSnapshot(IDataRequest request, Guid snapshotID) => throw new NotImplementedException();
            public IEnumerable<ISnapshotData> GetSnapshots(IDataRequest request) => throw new NotImplementedException();
        }

        [Fact]
        public void EachPlanIsFilledWithItsOwnData()
        {
            // ImportContext is not public; the true argument lets CreateInstance use a non-public
            // parameterless constructor.
            var context = (IImportContext)Activator.CreateInstance(typeof(BRINEMEXImporter).Assembly.GetType("BRINEMEX.IO.Conversions.ImportContext"), true);
            var plans = (IEnumerable<xPlan>)Shared.Call(new BRINEMEXImporter("test"), "ImportPlans", new DataRequest(), new TwoPlans(), context);

            Assert.Equal(new[] { "plan 1", "plan 2" }, plans.Select(p => p.Data.Single().Values[0].Value));
        }

        [Fact]
        public void RecordWithoutInstanceIsSkippedByTheAlignment()
        {
            var records = new List<xData> { Shared.Record("#K*30", "a"), Shared.Record("#K*30", "b") };
            // Both records share the key #K*30. Only the second gets an instance, 3, so the
            // alignment sees one record with an instance and one without.
            records[1].ID.Instance = 3;

            var aligned = AlignData.Align(new[] { new Program.Tests.DDM.Item(30, null, 1) }, records).Cast<xData>();

            // Expected result: the record with no instance keeps null, and the one with instance 3
            // is renumbered to 1.
            Assert.Equal(new short?[] { null, 1 }, aligned.Select(x => x.ID.Instance));
        }

        [Fact]
        public void FailedAlignmentLeavesTheRecordsUnchanged()
        {
            // A leaf whose Children is null, as DataPort.CopyDatas leaves it, fails the alignment.
            var records = new List<xData> { Shared.Record("#K*30", "a") };
            records[0].ID.Instance = 3;
            records[0].Children = null;

            var aligned = AlignData.Align(new[] { new Program.Tests.DDM.Item(30, null, 1) }, records);

            // Assert.Same checks that a failed Align hands back the very list it was given; the
            // next line shows instance 3 was not rewritten.
            Assert.Same(records, aligned);
            Assert.Equal((short?)3, records[0].ID.Instance);
        }

        [Fact]
        public void BayesFactorRefusesAChanceAgreementOfZero()
        {
            // The pair 0.9 and 0.01 gives 90, checked to nine decimal places. A second argument of
            // zero is refused with ArgumentOutOfRangeException.
            Assert.Equal(90, ProbabilityCalc.CalculateBayesFactor(0.9, 0.01), 9);
            Assert.Throws<ArgumentOutOfRangeException>(() => ProbabilityCalc.CalculateBayesFactor(0.5, 0));
        }

        [Fact]
        public void NegativeNumbersFarApartAreNotSimilar()
        {
            var similarity = typeof(ProbabilityCalc).GetMethod("CalculateSimilarity", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            Assert.Equal(0.01, (double)similarity.Invoke(null, new object[] { 99.0, -100.0, -1.0 }), 9);
            Assert.Equal(0.01, (double)similarity.Invoke(null, new object[] { 99.0, 100.0, 1.0 }), 9);
        }
    }
}
